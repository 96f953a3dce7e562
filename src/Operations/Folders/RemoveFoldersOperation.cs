using Sydalin.DAM.Core.Models.Import.DataModels;

namespace Sydalin.DAM.Core.Operations.Folders
{
    /// <summary>
    /// Undoes a saved import tree: removes the ref folder of every node below RootNode, deepest
    /// first, and clears the node's RefFolder. RootNode itself holds the existing parent folder
    /// and is kept.
    /// </summary>
    internal class RemoveFoldersOperation : DBOperation<bool>
    {
        internal FolderTreeNodeDTO RootNode { get; }

        public RemoveFoldersOperation(FolderTreeNodeDTO rootNode)
        {
            RootNode = rootNode;
        }

        public override bool Execute(DBContext operationManager)
        {
            foreach (var child in RootNode.GetChildren())
            {
                RemoveTree(operationManager, child);
            }

            return true;
        }

        private void RemoveTree(DBContext operationManager, FolderTreeNodeDTO node)
        {
            foreach (var child in node.GetChildren())
            {
                RemoveTree(operationManager, child);
            }

            if (node.RefFolder != null)
            {
                operationManager.RemoveFolder(node.RefFolder, null);
                node.RefFolder = null;
            }
        }
    }
}
