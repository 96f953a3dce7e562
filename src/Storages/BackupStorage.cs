/*
 * Scans a catalog's Backups subfolder and keeps three lists of backup entries, each sorted oldest
 * first by CreationDate, plus their combined size. The lists stay null until UpdateBackupStorage
 * first runs, and each call rebuilds all of them from disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sydalin.DAM.Core.Models.Backup;
using Sydalin.DAM.Infrastructure.Interfaces;

namespace Sydalin.DAM.Core.Storages
{
    internal class BackupStorage
    {
        internal long CurrentBackupFolderSize { get; set; }
        internal List<FileBackupModel> BackupModelsList { get; set; }
        internal List<FolderBackupModel> ResourceFoldersList { get; set; }
        internal List<FolderBackupModel> StatesFoldersList { get; set; }
        private IDAMPathsProvider _pathsProvider;

        public BackupStorage(IDAMPathsProvider pathProvider)
        {
            _pathsProvider = pathProvider;
        }

        public void UpdateBackupStorage(string catalogDirectoryPath)
        {
            var backupFolderPath = Path.Combine(catalogDirectoryPath, "Backups");
            if (Directory.Exists(backupFolderPath) == true)
            {
                // Only the top level is searched; backup files match the backup file extension,
                // while state and resource backups are directories matched by their own
                // extensions.
                BackupModelsList = Directory.EnumerateFiles(backupFolderPath,
                        $"*{_pathsProvider.SydalinBackupExtension}")
                    .Select(file => new FileBackupModel(file)).OrderBy(x => x.CreationDate).ToList();

                StatesFoldersList = Directory.EnumerateDirectories(backupFolderPath,
                        $"*{_pathsProvider.StatesBackupExtension}")
                    .Select(file => new FolderBackupModel(file)).OrderBy(x => x.CreationDate).ToList();

                ResourceFoldersList = Directory.EnumerateDirectories(backupFolderPath,
                        $"*{_pathsProvider.ResourcesBackupExtension}")
                    .Select(file => new FolderBackupModel(file)).OrderBy(x => x.CreationDate).ToList();

                // Adds up the Size of every entry in all three lists.
                CurrentBackupFolderSize =
                    BackupModelsList.Sum(x => x.Size) + StatesFoldersList.Sum(x => x.Size) +
                    ResourceFoldersList.Sum(x => x.Size);
            }
            else
            {
                // Without a Backups folder the lists become empty rather than null, and the size
                // is zero.
                BackupModelsList = new List<FileBackupModel>();
                ResourceFoldersList = new List<FolderBackupModel>();
                StatesFoldersList = new List<FolderBackupModel>();
                CurrentBackupFolderSize = 0;
            }
        }
    }
}
