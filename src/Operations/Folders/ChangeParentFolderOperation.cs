/*
 * Moves a folder record under another parent folder through the shared DBContext.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Folders
{
    internal class ChangeParentFolderOperation : DBOperation<bool>
    {
        internal DBRefFolderWrapper DbFolder { get; }

        internal DBRefFolderWrapper ParentFolder { get; }

        public ChangeParentFolderOperation(DBRefFolderWrapper dbFolder, DBRefFolderWrapper parentFolder)
        {
            DbFolder = dbFolder;
            ParentFolder = parentFolder;
        }

        public override bool Execute(DBContext operationManager)
        {
            // Unlike the collection operations, the DBContext's own result is passed back, so the
            // caller gets the flag it reports.
            return operationManager.ChangeParentFolder(DbFolder, ParentFolder);
        }
    }
}
