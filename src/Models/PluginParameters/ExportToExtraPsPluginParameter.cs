using Common.Plugin;

namespace Sydalin.DAM.Core.Models.PluginParameters
{
    /// <summary>
    /// What an export to a Photoshop plug-in over an open connection needs: the connection id, the
    /// trigger mode and the task that hands over the exported file.
    /// </summary>
    public class ExportToExtraPsPluginParameter
    {
        public string LocalId { get; set; }

        public bool ReturnToPS { get; set; }

        public bool ExplicitTriggerMode { get; set; }

        public int TriggerMode { get; set; }

        public ClosePluginTaskProvider ClosePluginTaskProvider { get; set; }
    }
}
