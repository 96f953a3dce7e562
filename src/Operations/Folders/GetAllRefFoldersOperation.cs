/*
 * Wraps the catalog call that lists ref folders as an operation, and Execute returns the
 * DBContext's list unchanged.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Folders
{
    internal class GetAllRefFoldersOperation : DBOperation<List<DBRefFolderWrapper>>
    {
        public override List<DBRefFolderWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetAllRefFolders();
        }
    }
}
