// Stand-in for Common.ExportDialog.Models (outside export dialog): plain stand-in, the extra plug-in export writes nothing.
using System.Threading.Tasks;
using Common.Core.Interfaces;

namespace Common.ExportDialog.Models
{
    public class ExtraPluginModel
    {
        public ExtraPluginModel(IExportInformationProvider provider)
        {
        }

        public Task ExportToExtraPluginAsync()
        {
            return Task.CompletedTask;
        }
    }
}
