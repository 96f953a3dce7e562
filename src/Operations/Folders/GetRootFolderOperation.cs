/*
 * Fetches the root ref folder from the DBContext passed to Execute and returns that wrapper as is.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Folders
{
    internal class GetRootFolderOperation : DBOperation<DBRefFolderWrapper>
    {
        public override DBRefFolderWrapper Execute(DBContext operationManager)
        {
            return operationManager.GetRootFolder();
        }
    }
}
