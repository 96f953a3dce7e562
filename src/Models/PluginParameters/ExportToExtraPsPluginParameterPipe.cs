using Common.Plugin;

namespace Sydalin.DAM.Core.Models.PluginParameters
{
    /// <summary>
    /// Carries an ExportToExtraPsPluginParameter through the host's plug-in pipe.
    /// </summary>
    public class ExportToExtraPsPluginParameterPipe : PluginParameterPipe
    {
        public ExportToExtraPsPluginParameterPipe(ExportToExtraPsPluginParameter parameter)
        {
            Parameter = parameter;
        }

        public ExportToExtraPsPluginParameter Parameter { get; }
    }
}
