using System.IO;

namespace Sydalin.DAM.Core
{
    public static class DAMConstants
    {
        /// <summary>
        /// The temporary folder where a document is saved before it is handed to a plugin.
        /// </summary>
        public static readonly string DocumentExportFolder = Path.Combine(Path.GetTempPath(), "SydalinDAMExport");
    }
}
