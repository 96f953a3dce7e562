/*
 * Database operation that passes the stored folder tree root and volume to
 * DBContext.SaveAndFetchTree. It reports true once that call returns; both values are fixed at
 * construction.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Folders
{
    internal class SaveAndFetchTreeOperation : DBOperation<bool>
    {
        internal IFolderTreeNode RootNode { get; private set; }

        internal DBVolumeWrapper Volume { get; private set; }

        public SaveAndFetchTreeOperation(IFolderTreeNode rootNode, DBVolumeWrapper volume)
        {
            RootNode = rootNode;
            Volume = volume;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.SaveAndFetchTree(RootNode, Volume);
            return true;
        }
    }
}
