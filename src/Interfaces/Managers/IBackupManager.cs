namespace Sydalin.DAM.Core.Interfaces.Managers
{
    /// <summary>
    /// Handles catalog backup and restore, and keeps the backup information shown to the user up to
    /// date.
    /// </summary>
    public interface IBackupManager
    {
        /// <summary>
        /// Fills stuff like date of last backup, size of data for backup etc.
        /// </summary>
        void UpdateBackupStorage(string catalogDirectoryPath);

        void BackupCatalog(string pathToCatalog);

        void BackupResources();

        /// <summary>
        /// Asks for a backup without running one right away.
        /// </summary>
        void RequestBackup();

        /// <summary>
        /// Restores both the catalog file and the preview catalog file, and returns false when the
        /// restore fails.
        /// </summary>
        bool TryRestoreCatalog(string catalogFilePath, string previewCatalogFilePath);
    }
}
