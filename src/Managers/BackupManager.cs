/*
 * Takes timed backups of the catalog database and moves leftover session files (dangling resource
 * files and history state files) into timestamped backup folders, so they can be restored together
 * later. A timer in AutoBackupService calls back into BackupCatalog for the open catalog. Each new
 * backup is appended to BackupStorage, whose list is kept oldest first and whose running byte
 * total drives trimming. Restoring picks the newest valid catalog backup, reopens it through the
 * DB manager and moves back every resource and state folder dated at or after it. RequestBackup
 * only arms the timer; no backup is taken at once.
 */
namespace Sydalin.DAM.Core.Managers
{
    using Infrastructure.Interfaces;
    using Helpers;
    using Interfaces;
    using Interfaces.Managers;
    using Common.Infrastructure.ApplicationEnvironment;
    using Common.Infrastructure.Extensions;
    using Common.Infrastructure.Logics.Loggers;
    using Models.Backup;
    using Services;
    using Storages;
    using System;
    using System.Linq;
    using System.IO;
    using DBCoreWinWrapper;
    using Unity;
    using Settings;
    using System.Collections.Generic;
    using Common.Core.Helpers;
    using Common.Files.Helpers;

    /// <summary>
    /// Manages backups of catalog and resources.
    /// </summary>
    public class BackupManager : IBackupManager
    {
        private readonly IDBManager _dbManager;
        private readonly IDAMPathsProvider _pathProvider;
        /// <summary>
        /// Raises AutoBackupTimerTick; the handler is subscribed once in Init.
        /// </summary>
        private AutoBackupService _autoBackupService;
        /// <summary>
        /// Holds the catalog backup list, the resource and state folder lists and their summed size
        /// in bytes; Backup and the trim steps update these in place instead of rescanning the
        /// disk.
        /// </summary>
        private BackupStorage _backupStorage;

        /// <summary>
        /// Initializes a new instance of a <see cref="BackupManager"/>.
        /// </summary>
        /// <param name="dbManager">Instance of<see cref="IDBManager"/> </param>
        /// <param name="pathsProvider">Instance of<see cref="IDAMPathsProvider"/> </param>
        public BackupManager(IDBManager dbManager, IDAMPathsProvider pathsProvider)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _pathProvider = pathsProvider;
            _autoBackupService = new AutoBackupService();
            _backupStorage = new BackupStorage(pathsProvider);
            Init();
        }

        private void Init()
        {
            _autoBackupService.AutoBackupTimerTick += OnAutoBackupTimerTick;
        }

        private void OnAutoBackupTimerTick()
        {
            // Reads the current catalog path at tick time, so whichever catalog is open when the
            // timer fires is the one backed up.
            BackupCatalog(_pathProvider.CatalogPathsProvider.CurrentCatalogFilePath);
        }

        /// <summary>
        /// Backups catalog.
        /// </summary>
        /// <param name="catalogFilePath"> Path of database. </param>
        public void BackupCatalog(string catalogFilePath)
        {
            // A missing or empty path returns quietly rather than raising.
            if (string.IsNullOrEmpty(catalogFilePath) || !File.Exists(catalogFilePath))
            {
                return;
            }

            // Failures, including those thrown while trimming old backups, are logged as warnings
            // and never reach the caller or the timer.
            try
            {
                Backup(catalogFilePath);
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
            }
        }

        /// <summary>
        /// Backups the resources modified in session.
        /// </summary>
        public void BackupResources()
        {
            // Each file move runs before the matching DB records are cleared; if a move throws,
            // the clear after it is skipped and those records remain.
            BackupDanglingStates();
            _dbManager.ClearDanglingStates();
            BackupDanglingResources();
            _dbManager.ClearDanglingResources();
        }

        private void BackupDanglingResources()
        {
            var dbDanglingResources = _dbManager.GetDanglingResources();
            if (dbDanglingResources.HasItems())
            {
                // Resources go into a new folder named by the current timestamp plus the resources
                // extension, inside the catalog's backup directory; restore later finds it by that
                // extension and its creation date.
                var catalogPath = Path.GetDirectoryName(_pathProvider.CatalogPathsProvider.CurrentCatalogFilePath);
                var backupFolder = BackupHelper.GetBackupDirectoryPath(catalogPath);
                var backupSubFolder = Path.Combine(backupFolder, DateTimeHelper.GetTimeStampString() + _pathProvider.ResourcesBackupExtension);
                Directory.CreateDirectory(backupSubFolder);
                foreach (var resource in dbDanglingResources)
                {
                    var fileName = Path.GetFileName(resource.Path);
                    // Entries whose file is already gone are skipped; files are moved, not copied,
                    // so they leave their original place.
                    if (fileName != null && File.Exists(resource.Path))
                    {
                        var newFilePath = Path.Combine(backupSubFolder, fileName);
                        File.Move(resource.Path, newFilePath);
                    }
                }
            }
        }

        private void BackupDanglingStates()
        {
            var danglingDbStates = _dbManager.GetDanglingImageStates();
            if (danglingDbStates.HasItems())
            {
                var catalogPath = Path.GetDirectoryName(_pathProvider.CatalogPathsProvider.CurrentCatalogFilePath);
                var backupFolder = BackupHelper.GetBackupDirectoryPath(catalogPath);
                var backupSubFolder = Path.Combine(backupFolder, DateTimeHelper.GetTimeStampString() + _pathProvider.StatesBackupExtension);
                Directory.CreateDirectory(backupSubFolder);
                foreach (var dbState in danglingDbStates)
                {
                    // A state file lives in the cache folder under its Guid plus the history step
                    // extension, and keeps that same name inside the backup folder.
                    var filePath = Path.Combine(_pathProvider.GetCacheFolderPath(), dbState.Guid + _pathProvider.HistoryStepExtension);
                    if (File.Exists(filePath))
                    {
                        var newFilePath = Path.Combine(backupSubFolder, dbState.Guid + _pathProvider.HistoryStepExtension);
                        File.Move(filePath, newFilePath);
                    }
                }
            }
        }

        /// <summary>
		/// Try to restore database.
		/// </summary>
		/// <param name="catalogFilePath"> Path of database. </param>
		/// <param name="previewCatalogFilePath">Path of preview catalog.</param>
		/// <returns> Flag that indicates success operation. </returns>
        public bool TryRestoreCatalog(string catalogFilePath, string previewCatalogFilePath)
        {
            // Stays false unless the copied backup actually opens, so the caller learns whether
            // restore worked.
            var isRestored = false;

            try
            {
                var catalogDirectory = Path.GetDirectoryName(catalogFilePath);
                var backupsDirectory = BackupHelper.GetBackupDirectoryPath(catalogDirectory);
                // Only valid backups dated before now, sorted oldest first, so the last entry is
                // the newest.
                var catalogBackups = GetValidBackupModels(BackupHelper.GetFilesBackups(backupsDirectory, _pathProvider.SydalinBackupExtension));

                var lastBackup = catalogBackups.LastOrDefault();

                if (lastBackup != null)
                {
                    // The current catalog file is removed first because File.Copy without
                    // overwrite fails when the target exists.
                    if (File.Exists(catalogFilePath))
                    {
                        File.Delete(catalogFilePath);
                    }

                    File.Copy(lastBackup.FullPath, catalogFilePath);

                    var result = _dbManager.LoadInitialCatalog(catalogFilePath, previewCatalogFilePath);
                    if (result.IsCatalogOpened)
                    {
                        // Resource and state folders dated at or after this backup's UTC creation
                        // time are moved back, so leftovers from that point onward return with it.
                        RestoreResourcesAndStates(catalogDirectory, lastBackup.CreationDate.UtcDateTime);
                        isRestored = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one after the old catalog was deleted, is logged and
                // reported as false.
                Log.Warning(ex);
            }

            return isRestored;
        }

        /// <summary>
        /// Requests backup.
        /// </summary>
        public void RequestBackup()
        {
            // Only starts the timer; the backup itself happens later in OnAutoBackupTimerTick.
            _autoBackupService.StartAutoBackupTimer();
        }

        /// <summary>
        /// Updates the backup sizes and lists.
        /// </summary>
        public void UpdateBackupStorage(string catalogDirectoryPath)
        {
            _backupStorage.UpdateBackupStorage(catalogDirectoryPath);
        }

        private void Backup(string catalogFilePath)
        {
            var catalogDirectory = Path.GetDirectoryName(catalogFilePath);
            var backupFolderPath = BackupHelper.GetBackupDirectoryPath(catalogDirectory);

            CheckBackupsDirectory(backupFolderPath);
            var backupFilePath = GetNewBackupFilePath(backupFolderPath);

            // The open catalog is copied through the DB manager since it is in use; any other
            // catalog is copied as a plain file.
            if (_pathProvider.CatalogPathsProvider.CurrentCatalogFilePath == catalogFilePath)
            {
                _dbManager.BackupCatalog(backupFilePath);
            }
            else
            {
                CopyCatalogFile(catalogFilePath, backupFilePath);
            }

            var newCatalogBackup = new FileBackupModel(backupFilePath);

            // Appended last, which keeps the list oldest first as CheckBackupDirectorySize
            // expects.
            _backupStorage.BackupModelsList.Add(newCatalogBackup);
            _backupStorage.CurrentBackupFolderSize += newCatalogBackup.Size;

            CheckBackupDirectorySize();
        }

        private void CheckBackupDirectorySize()
        {
            // Deletes the oldest catalog backup until the total fits the size setting, always
            // leaving at least one. Example: a 100-byte limit with three 40-byte backups gives
            // 120, so the first is deleted and 80 ends the loop.
            while (_backupStorage.CurrentBackupFolderSize > SettingsProvider.DAMSettings.MaxCacheBackupsSizeInBytes && _backupStorage.BackupModelsList.Count > 1)
            {
                // The second entry becomes the oldest once the first goes, and its date sets the
                // cut-off for resource and state folders.
                var backupModel = _backupStorage.BackupModelsList.Skip(1).FirstOrDefault();
                if (backupModel != null)
                {
                    var backupToDelete = _backupStorage.BackupModelsList[0];
                    // A file that is already gone still counts as removed, so the size total and
                    // the list stay in step; other errors escape to BackupCatalog's catch.
                    try
                    {
                        File.Delete(backupToDelete.FullPath);
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                    }
                    catch (System.IO.DirectoryNotFoundException)
                    {
                    }

                    _backupStorage.CurrentBackupFolderSize -= backupToDelete.Size;
                    _backupStorage.BackupModelsList.Remove(backupToDelete);

                    // Folders dated at or before the new oldest backup are dropped; restore looks
                    // only at folders dated at or after the chosen backup.
                    DeleteResourceBackupsBefore(backupModel, _backupStorage.StatesFoldersList);
                    DeleteResourceBackupsBefore(backupModel, _backupStorage.ResourceFoldersList);
                }
            }
        }

        private void DeleteResourceBackupsBefore(FileBackupModel backupModel, List<FolderBackupModel> folderBackups)
        {
            // Materialised with ToList so the source list can be shrunk inside the loop.
            var resourceBackupFoldersToDelete = folderBackups.Where(x => x.CreationDate <= backupModel.CreationDate).ToList();

            foreach (var folder in resourceBackupFoldersToDelete)
            {
                try
                {
                    // Recursive delete; a folder that is already missing is ignored but still
                    // subtracted from the size total.
                    Directory.Delete(folder.FullPath, true);
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                }

                _backupStorage.CurrentBackupFolderSize -= folder.Size;
                folderBackups.Remove(folder);
            }
        }

        private void RestoreResourcesAndStates(string catalogDirectory, DateTime fromDateTime)
        {
            var backupsDirectory = BackupHelper.GetBackupDirectoryPath(catalogDirectory);
            var resourcesBackups = GetRecentResourcesBackups(backupsDirectory, fromDateTime);
            var stateBackups = GetRecentStatesBackups(backupsDirectory, fromDateTime);
            // Resources go back to the resources subfolder of CacheDocuments next to the catalog,
            // while state files go straight into CacheDocuments.
            var cacheDocumentsFolder = Path.Combine(catalogDirectory, "CacheDocuments");
            var resourcesFolderPath = Path.Combine(cacheDocumentsFolder, _pathProvider.ResourcesDirectoryName);

            RestoreDanglingFiles(resourcesBackups, resourcesFolderPath);
            RestoreDanglingFiles(stateBackups, cacheDocumentsFolder);
        }

        private void RestoreDanglingFiles(List<FolderBackupModel> resourcesToRestore, string restoreFolderPath)
        {
            foreach (var backup in resourcesToRestore)
            {
                var backupFolderPath = backup.FullPath;
                if (Directory.Exists(backupFolderPath))
                {
                    FileSystemHelper.MoveFiles(backupFolderPath, restoreFolderPath);
                    // Non-recursive delete, so it succeeds only once MoveFiles has emptied the
                    // folder; otherwise it throws into TryRestoreCatalog's catch.
                    Directory.Delete(backupFolderPath);
                }
            }
        }

        private List<FolderBackupModel> GetRecentResourcesBackups(string pathToFolder, DateTime fromDateTime)
        {
            // Inclusive bound: a folder created at the backup's exact time is restored.
            return GetFoldersBackups(pathToFolder, _pathProvider.ResourcesBackupExtension).Where(backup => backup.CreationDate >= fromDateTime).ToList();
        }

        private List<FolderBackupModel> GetRecentStatesBackups(string pathToFolder, DateTime fromDateTime)
        {
            return GetFoldersBackups(pathToFolder, _pathProvider.StatesBackupExtension).Where(backup => backup.CreationDate >= fromDateTime).ToList();
        }

        private List<FolderBackupModel> GetFoldersBackups(string pathToFolder, string searchExtension)
        {
            // Matches subfolders whose name ends with the extension; a missing backups folder
            // makes EnumerateDirectories throw.
            var allBackups = Directory.EnumerateDirectories(pathToFolder, "*" + searchExtension).Select((file) => new FolderBackupModel(file));
            return GetValidBackupModels(allBackups);
        }

        /// <summary>
        /// Keeps valid models with a creation date before now, dropping future-dated ones, and
        /// sorts them oldest first; both trimming and restore depend on this order. Returns null,
        /// not an empty list, when given null.
        /// </summary>
        private List<T> GetValidBackupModels<T>(IEnumerable<T> backupPaths) where T : IBackupModel
        {
            List<T> backups = null;

            if (backupPaths != null)
            {
                var currentDate = DateTime.UtcNow;

                backups = backupPaths?.Where(backup => backup.IsValid && backup.CreationDate < currentDate).ToList();

                if (backups.Any())
                {
                    backups.Sort((x, y) => x.CreationDate.CompareTo(y.CreationDate));
                }
            }

            return backups;
        }

        private void CheckBackupsDirectory(string backupFolderPath)
        {
            if (!Directory.Exists(backupFolderPath))
            {
                Directory.CreateDirectory(backupFolderPath);
            }

            // Creating the folder is not enough; the helper then checks that it can be written to.
            FileOperationsHelper.CheckFolderIsWritable(backupFolderPath, true);
        }

        private static void CopyCatalogFile(string catalogFilePath, string backupFilePath)
        {
            try
            {
                // No overwrite; failures are logged here rather than thrown.
                File.Copy(catalogFilePath, backupFilePath);
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
            }
        }

        private string GetNewBackupFilePath(string folderPath)
        {
            // The name is the current timestamp followed by the extension that TryRestoreCatalog
            // filters by.
            var fileName = $"{DateTimeHelper.GetTimeStamp()}{_pathProvider.SydalinBackupExtension}";

            return Path.Combine(folderPath, fileName);
        }
    }
}
