/*
 * Asks the shared DBContext to back the catalog up to the given path when the DBManager queue runs
 * it.
 */
namespace Sydalin.DAM.Core.Operations
{
    internal class BackupCatalogOperation : DBOperation<bool>
    {
        internal string BackupToPath { get; }

        public BackupCatalogOperation(string backupToPath)
        {
            BackupToPath = backupToPath;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.BackupCatalog(BackupToPath);
            // True only means the call returned; anything thrown passes to the caller.
            return true;
        }
    }
}
