using System.IO;
using Common.Infrastructure.Common.Collections.Interfaces;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Managers;

namespace Sydalin.DAM.Core.Models
{
    /// <summary>
    /// A stored directory path on a volume, keyed in the path cache by (Id, FullPath). The full
    /// path is the volume's current root joined with the record's relative path, so it follows a
    /// volume that comes back under another root.
    /// </summary>
    public class FolderPathModel : IDoubleKey<long, string>
    {
        public long Id => DBPath.Id;

        public DBPathWrapper DBPath { get; }

        public VolumeModel Volume { get; }

        public string FullPath => Path.Combine(Volume?.RootName ?? string.Empty, DBPath.Path?.WinPath ?? string.Empty);

        public (long, string) Key => (Id, FullPath);

        /// <summary>
        /// False when the volume is not mounted or the directory is missing; refreshed by
        /// RefreshDirectoryAccessibility.
        /// </summary>
        public bool IsAccessible { get; private set; }

        /// <summary>
        /// The managers are part of the signature the path manager builds models with; the model
        /// itself reads only the record and the volume.
        /// </summary>
        public FolderPathModel(IDBManager dbManager, PathManager pathManager, DBPathWrapper dbPath, VolumeModel volume)
        {
            DBPath = dbPath;
            Volume = volume;
            RefreshDirectoryAccessibility();
        }

        /// <summary>
        /// Takes the new full path after a rename, a move or a volume change, and keeps the
        /// record's relative path in step; the database itself is renamed separately. A path off
        /// this volume is kept whole, so FullPath still gives it.
        /// </summary>
        public void UpdatePath(string fullPath)
        {
            DBPath.Path = Volume != null ? Volume.GetPathWithoutVolume(fullPath) : new OSPath(fullPath);
        }

        public void RefreshDirectoryAccessibility()
        {
            IsAccessible = (Volume?.IsAccessible ?? true) && Directory.Exists(FullPath);
        }
    }
}
