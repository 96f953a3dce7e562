using System.Collections.Generic;
using System.IO;
using Common.Files.Helpers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;

namespace Sydalin.DAM.Core.FileSystem.EventsProcessors
{
    /// <summary>
    /// Applies renames and deletions of image files to the image models.
    /// </summary>
    public class FileEventsProcessor : EventsProcessor
    {
        private readonly INodeManager _nodeManager;
        private readonly IImagesManager _imagesManager;
        private readonly DAMStorage _storage;

        public FileEventsProcessor(INodeManager nodeManager, IImagesManager imagesManager, DAMStorage storage)
        {
            _nodeManager = nodeManager.OrThrowIfNull(nameof(nodeManager));
            _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
        }

        /// <summary>
        /// A rename inside one folder to a supported name renames the image record. Any other
        /// rename (a move to another folder, or to or from an unsupported name) removes the old
        /// image from the catalog and imports the new file when its folder is in the catalog.
        /// </summary>
        public override void Rename(FolderNodeModel rootFolder, string oldPath, string newPath)
        {
            var oldFolder = SearchModelHelper.FindFolderModel(rootFolder, Path.GetDirectoryName(oldPath));
            var newFolder = SearchModelHelper.FindFolderModel(rootFolder, Path.GetDirectoryName(newPath));
            var imageModel = oldFolder == null ? null : SearchModelHelper.FindImageModel(oldFolder, oldPath);
            var isSupported = ImageFileTypes.IsFileSupported(new FileInfo(newPath));

            if (imageModel != null && oldFolder == newFolder && isSupported)
            {
                RenameImage(imageModel, newPath);
                return;
            }

            if (imageModel != null)
            {
                _imagesManager.RemoveImagesFromCatalogImmediately(new List<IDAMImageModel> { imageModel });
            }

            if (newFolder != null)
            {
                _nodeManager.ImportManager.AddImagesToFolderAsync(newFolder, new FileInfo(newPath)).DontAwait();
            }
        }

        public override void RenameOrphan(IDAMImageModel imageModel, string oldPath, string newPath)
        {
            RenameImage(imageModel, newPath);
        }

        /// <summary>
        /// An image opened without a catalog folder leaves the catalog when its file is deleted.
        /// </summary>
        public override void DeleteOrphan(IDAMImageModel imageModel, string path)
        {
            var images = new List<IDAMImageModel> { imageModel };
            _imagesManager.RemoveImagesFromCatalogImmediately(images);
            _nodeManager.RaiseImagesWithoutFolderRemoved(images);
        }

        private void RenameImage(IDAMImageModel imageModel, string newPath)
        {
            imageModel.Rename(Path.GetFileName(newPath));
            // The key holds a file identifier, so the cache entry is re-keyed after the rename.
            _storage.ImageCache.RefreshImageKey(imageModel);
            imageModel.RenameInUI();
        }
    }
}
