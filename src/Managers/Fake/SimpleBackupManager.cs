/*
 * Keeps timed copies of the catalog database and deletes files that the database reports as no
 * longer referenced. BackupCatalog finds a backup folder next to the catalog. It then uses
 * CheckBackupsDirectory to decide whether the newest backup is under 24 hours old, to prune old
 * copies and to check that the folder can be written. Finally it asks the DB manager to write a
 * new copy named by a timestamp. BackupResources removes cached history-step files of dangling
 * image states, then files of dangling resources, clearing each list in the database after its
 * files are handled.
 */
using Common.Core.Helpers;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models.Backup;
using DBCoreWinWrapper;
using Sydalin.DAM.Infrastructure.Interfaces;
using Sydalin.DAM.Infrastructure.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sydalin.DAM.Core.Managers.Fake
{
    public class SimpleBackupManager : IBackupManager
    {
        /// <summary>
        /// Cap on kept backups, counting the one about to be written.
        /// </summary>
        private const int MaxBackupsCount = 5;
        private readonly IDBManager _dbManager;
        private readonly IDAMPathsProvider _pathsProvider;
        /// <summary>
        /// Minimum age of the newest backup before another one is made.
        /// </summary>
        private readonly TimeSpan BackupInterval = TimeSpan.FromHours(24);

        public SimpleBackupManager(IDBManager dbManager, IDAMPathsProvider pathsProvider)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
        }

        public void BackupResources()
        {
            RemoveDanglingStates();
            RemoveDanglingResources();
        }

        public void RequestBackup()
        {

        }

        public bool TryRestoreCatalog(string catalogFilePath, string previewCatalogFilePath)
        {
            return false;
        }

        public void UpdateBackupStorage(string catalogDirectoryPath)
        {

        }

        public void BackupCatalog(string catalogFilePath)
        {
            var backupFolder = BackupHelper.GetBackupDirectoryPath(Path.GetDirectoryName(catalogFilePath));

            // Also prunes old backups or creates the folder; shouldBackupNow is false only when a
            // backup younger than BackupInterval exists.
            CheckBackupsDirectory(backupFolder, out var shouldBackupNow);

            if (!shouldBackupNow)
            {
                return;
            }

            var newBackupPath = GetNewBackupFilePath(backupFolder);
            _dbManager.BackupCatalog(newBackupPath);
        }

        private static void RemoveOldCatalogBackups(List<FileBackupModel> backups)
        {
            if (backups.Count >= MaxBackupsCount)
            {
                // Deletes from the front of the list, the end opposite to the entry taken as
                // latest. Example: 7 backups give Take(7 - 5 + 1) = 3 deletions, leaving 4, so the
                // new copy makes 5; with 4 backups nothing is deleted.
                backups.Take(backups.Count - MaxBackupsCount + 1)
                    .ToList()
                    .ForEach(backup =>
                    {
                        // A file that can't be deleted is logged and skipped, so the remaining
                        // ones are still tried.
                        try
                        {
                            File.Delete(backup.FullPath);
                        }
                        catch (Exception ex)
                        {
                            Log.Warning(ex);
                        }
                    });
            }
        }

        private string GetNewBackupFilePath(string folderPath)
        {
            // The file name is only the timestamp string; no extension is added here.
            var fileName = DateTimeHelper.GetTimeStampString();
            return Path.Combine(folderPath, fileName);
        }

        private void CheckBackupsDirectory(string backupFolderPath, out bool shouldBackupNow)
        {
            if (Directory.Exists(backupFolderPath))
            {
                var backups = BackupHelper.GetFilesBackups(backupFolderPath, string.Empty);

                // An empty folder gives null from LastOrDefault, which IsBackupFresh treats as not
                // fresh, so the backup goes ahead.
                if (IsBackupFresh(backups.LastOrDefault()))
                {
                    shouldBackupNow = false;
                    return;
                }

                // A pruning failure is logged, and the backup still proceeds.
                try
                {
                    RemoveOldCatalogBackups(backups);
                }
                catch (Exception ex)
                {
                    Log.Warning(ex);
                }
            }
            else
            {
                // A new folder holds no backups, so the freshness check and pruning are skipped.
                Directory.CreateDirectory(backupFolderPath);
            }

            // Runs for both existing and new folders, before the copy is written.
            FileOperationsHelper.CheckFolderIsWritable(backupFolderPath, true);
            shouldBackupNow = true;
        }

        private bool IsBackupFresh(BackupModel latestBackup)
        {
            if (latestBackup == null)
            {
                return false;
            }

            // Example: with a 24-hour interval, a backup made 10 hours before UtcNow is fresh and
            // blocks a new one; one made 25 hours before is not.
            return DateTime.UtcNow - latestBackup.CreationDate < BackupInterval;
        }

        private void RemoveDanglingResources()
        {
            var resources = _dbManager.GetDanglingResources();
            if (resources.HasItems())
            {
                foreach (var resource in resources)
                {
                    // Only an existing file with a file-name part is deleted; missing files are
                    // skipped without error.
                    var fileName = Path.GetFileName(resource.Path);
                    if (fileName != null && File.Exists(resource.Path))
                    {
                        File.Delete(resource.Path);
                    }
                }

                // Cleared after the loop, so an exception from File.Delete leaves the database
                // list uncleared.
                _dbManager.ClearDanglingResources();
            }
        }

        private void RemoveDanglingStates()
        {
            var states = _dbManager.GetDanglingImageStates();
            if (states.HasItems())
            {
                foreach (var state in states)
                {
                    // History-step files sit in the cache folder, named by the state's Guid plus
                    // the provider's extension.
                    var filepath = Path.Combine(_pathsProvider.GetCacheFolderPath(),
                        state.Guid + _pathsProvider.HistoryStepExtension);
                    if (File.Exists(filepath))
                    {
                        File.Delete(filepath);
                    }
                }

                _dbManager.ClearDanglingStates();
            }
        }
    }
}
