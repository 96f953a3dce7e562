using System.IO;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Models.Import;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;

namespace Sydalin.DAM.Core.FileSystem.EventsProcessors
{
    /// <summary>
    /// Applies directory renames and moves to the folder nodes.
    /// </summary>
    public class FolderEventsProcessor : EventsProcessor
    {
        private readonly DAMStorage _storage;
        private readonly IFolderImporter _folderImporter;

        public FolderEventsProcessor(DAMStorage storage, IFolderImporter folderImporter)
        {
            _storage = storage.OrThrowIfNull(nameof(storage));
            _folderImporter = folderImporter.OrThrowIfNull(nameof(folderImporter));
        }

        /// <summary>
        /// A folder node that is known under the old path follows the directory: it moves under
        /// the folder node of its new parent, or else takes the new path. A directory that had no
        /// node is added under the node of its new parent.
        /// </summary>
        public override void Rename(FolderNodeModel rootFolder, string oldPath, string newPath)
        {
            var newParentPath = Path.GetDirectoryName(newPath);
            var folderModel = SearchModelHelper.FindFolderModel(rootFolder, oldPath);
            if (folderModel == null)
            {
                var parentModel = SearchModelHelper.FindFolderModel(rootFolder, newParentPath);
                if (parentModel != null && SearchModelHelper.FindFolderModel(rootFolder, newPath) == null)
                {
                    _folderImporter.AddSilentNewFolderAsync(newPath, parentModel).DontAwait();
                }

                return;
            }

            if (folderModel == rootFolder)
            {
                // A watched root that takes a path another ref folder already covers is left
                // alone.
                if (SearchModelHelper.SearchIsAnyRefFolderInHierarchyExists(_storage.RootFolder, folderModel, newPath))
                {
                    return;
                }
            }
            else
            {
                var newParent = SearchModelHelper.FindFolderModel(rootFolder, newParentPath);
                if (newParent != null && newParent != folderModel.GetParent())
                {
                    folderModel.MoveTo(newParent, true);
                    return;
                }
            }

            if (folderModel.RenamePathInDb(newPath))
            {
                folderModel.RaiseNodeRenamed();
            }
        }
    }
}
