// Stand-in for Common.ExportDialog.ViewModels (outside export dialog): plain stand-in, the export dialog's view model; keeps nothing, shows nothing.
using System.Collections.Generic;
using Common.Core.Interfaces;

namespace Common.ExportDialog.ViewModels
{
    public class ExportDialogViewModel
    {
        public ExportDialogViewModel(IEnumerable<IExportInformationProvider> providers, IExportCallback callback)
        {
        }
    }
}
