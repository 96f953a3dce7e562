/*
 * Creates the top-level folder node. It passes every dependency to FolderNodeModel unchanged and
 * differs only by a fixed FileSystemId.
 */
using Common.Infrastructure.Interfaces;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class RootFolderNodeModel: FolderNodeModel
    {
        internal RootFolderNodeModel(
            DBRefFolderWrapper folderWrapper,
            FolderNodeModel parent,
            INodeManager nodeManager,
            FileSystemManager fileSystemManager,
            IDBManager dbManager,
            FolderPathModel folderPathModel,
            IImagesManager imagesManager,
            IEventMediatorContainer eventMediatorContainer)
            : base(
                folderWrapper,
                parent,
                nodeManager,
                fileSystemManager,
                dbManager,
                folderPathModel,
                imagesManager,
                eventMediatorContainer)
        {
            // Set after the base constructor has run, so this constant replaces any FileSystemId
            // the base assigned.
            FileSystemId = "RootFolderFileSystemId";
        }
    }
}
