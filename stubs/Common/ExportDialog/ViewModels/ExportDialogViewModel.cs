// Stand-in for Common.ExportDialog.ViewModels (outside export dialog): plain stand-in, keeps what the dialog is given.
using System.Collections.Generic;
using Common.Core.Interfaces;

namespace Common.ExportDialog.ViewModels
{
    public class ExportDialogViewModel
    {
        private readonly List<IExportInformationProvider> _providers;
        private readonly IExportCallback _callback;

        public ExportDialogViewModel(IEnumerable<IExportInformationProvider> providers, IExportCallback callback)
        {
            _providers = new List<IExportInformationProvider>(providers);
            _callback = callback;
        }
    }
}
