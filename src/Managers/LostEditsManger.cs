/*
 * Handles images marked as lost. It can remove them after a confirmation dialog, or relink a lost
 * image to a file in a folder the user picks. Locating matches the lost image by file size and
 * creation time. If storage has no folder node for the chosen directory, the directory is imported
 * first. Other lost images in the same directory are relinked too, and models the folder already
 * holds for those files are removed. Progress is shown through the event aggregator, and after a
 * removal the navigator falls back to All Photos if the current node is left empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Common.Core.Interfaces;
using Common.Files.Helpers;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using DBCoreWinWrapper;
using Sydalin.Core.Containers;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Dialogs;
using Sydalin.DAM.Core.Extensions;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Import;
using Sydalin.DAM.Core.Models.Import.Progress;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Models.Nodes.SmartFilters;
using Sydalin.DAM.Core.Storages;
using Prism.Events;

namespace Sydalin.DAM.Core.Managers
{
    public class LostEditsManger : ILostEditsManger
    {
        private readonly IImagesManager _imagesManager;
        private readonly DAMStorage _storage;
        private readonly IFolderImporter _folderImporter;
        private readonly RemoveFromLostEditsDialog _removeFromLostEditsDialog;
        private readonly IEventAggregator _eventAggregator;
        private readonly IExifLoader _exifLoader;
        private readonly IRawJpgPairManager _rawJpgPairManager;
        private readonly INodeNavigator _navigator;

        public LostEditsManger(
            IImagesManager imagesManager,
            DAMStorage storage,
            IFolderImporter folderImporter,
            IExifLoader exifLoader,
            IRawJpgPairManager rawJpgPairManager,
            INodeNavigator navigator)
        {
            _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _folderImporter = folderImporter.OrThrowIfNull(nameof(folderImporter));
            _exifLoader = exifLoader.OrThrowIfNull(nameof(exifLoader));
            _rawJpgPairManager = rawJpgPairManager.OrThrowIfNull(nameof(rawJpgPairManager));
            _navigator = navigator;

            // Each manager owns one dialog, and its one event aggregator comes from the static
            // event container rather than being injected.
            _removeFromLostEditsDialog = new RemoveFromLostEditsDialog();
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        public void RemoveFromLostEdits()
        {
            if (_removeFromLostEditsDialog.Confirm(false))
            {
                // The selection is expanded by the pair manager to include hidden raw/jpg pair
                // partners.
                var imagesToRemove = _rawJpgPairManager
                    .GetMultiSelectedWithHiddenPairs(_storage.MultiselectedModels);

                RemoveImages(imagesToRemove);
                // Removing the last images can leave the lost-edits node empty, so the current
                // node is checked only after removal.
                SelectAllPhotosIfLostEditsEmpty();
            }
        }

        private void SelectAllPhotosIfLostEditsEmpty()
        {
            if (!_storage.CurrentNode.HasImages())
            {
                _navigator.SetAllPhotosAsCurrentNode();
            }
        }
        public void EmptyLostEdits()
        {
            if (_removeFromLostEditsDialog.Confirm(true))
            {
                // ToList takes the whole gallery as the List that RemoveImages requires, fixed
                // before any removal starts.
                var imagesToRemove = _storage.GalleryImages.Values.ToList();
                RemoveImages(imagesToRemove);
                SelectAllPhotosIfLostEditsEmpty();
            }
        }

        /// <summary>
        /// Returns false without showing progress when the directory is missing. Returns true only
        /// when a matching file was found and the relinking finished.
        /// </summary>
        public async Task<bool> LocateImageAsync(IDAMImageModel lostImage, DirectoryInfo directoryInfo)
        {
            if (directoryInfo.Exists)
            {
                var progressInfo = new ProgressInfo(FolderImporter.CreatingImageGalleryText);
                _eventAggregator.GetEvent<ShowProgress>().Publish(progressInfo);
                try
                {
                    // GetFiles lists only the top level of the directory, so files in subfolders
                    // are never matched.
                    var fileInfos = directoryInfo.GetFiles();
                    var lostImageFileInfo = GetLostImageFileInfo(fileInfos, lostImage);
                    var isImageFound = lostImageFileInfo != null;

                    if (isImageFound)
                    {
                        await LocateImageAsync(lostImage, directoryInfo, progressInfo, lostImageFileInfo, fileInfos).ConfigureAwait(false);
                    }

                    return isImageFound;
                }
                finally
                {
                    // HideProgress is published also when the search or import throws.
                    _eventAggregator.GetEvent<HideProgress>().Publish();
                }
            }

            return false;
        }

        private async Task LocateImageAsync(IDAMImageModel lostImage, DirectoryInfo directoryInfo, ProgressInfo progressInfo, FileInfo lostImageFileInfo, FileInfo[] fileInfos)
        {
            // imagesToLocate starts with the renamed lost image, and the loop adds other lost
            // images from the same directory. For example, if a.jpg matched and the cache also
            // holds a lost model for b.jpg, then [lost, modelB] are relinked, and any models the
            // folder already has at a.jpg and b.jpg are removed.
            var imagesToRemove = new List<IDAMImageModel>();
            var imagesToLocate = new List<IDAMImageModel>();
            // The existing folder node is reused when storage already has one for this directory.
            // Otherwise the directory is imported, and the new node is awaited.
            var existingRefFolder = SearchModelHelper.GetExistingRefFolder(_storage.RootFolder, directoryInfo) ??
                                    await CreateNewFolder(directoryInfo, progressInfo).ConfigureAwait(false);
            lostImage.Rename(lostImageFileInfo.Name);
            imagesToLocate.Add(lostImage);

            foreach (var imageInfo in fileInfos)
            {
                if (_storage.ImageCache.TryGetLostImageByFileInfo(imageInfo, out var imageModel))
                {
                    imagesToRemove.AddIfNotNull(SearchModelHelper.FindImageModel(existingRefFolder, imageInfo.FullName));
                    // The matched file's cached lost model is not added again, because lostImage
                    // was already placed in the list.
                    if (ReferenceEquals(lostImageFileInfo, imageInfo))
                    {
                        continue;
                    }

                    imagesToLocate.Add(imageModel);
                }
                else
                {
                    // The matched file may not be in the lost cache, for example because the cache
                    // key still uses the old name. A folder duplicate at its path is still
                    // dropped.
                    if (ReferenceEquals(lostImageFileInfo, imageInfo))
                    {
                        imagesToRemove.AddIfNotNull(SearchModelHelper.FindImageModel(existingRefFolder, imageInfo.FullName));
                    }
                }
            }

            // Relinking runs before the duplicates are removed, and the folder is selected last so
            // it becomes the current node.
            _imagesManager.LocateImages(imagesToLocate, existingRefFolder);
            RemoveImages(imagesToRemove);

            existingRefFolder.Select();
        }

        /// <summary>
        /// A candidate must have the same byte length, and its CreationTimeUtc ticks must equal the
        /// stored creation date. A candidate whose name matches case-insensitively wins at once;
        /// otherwise the last candidate in listing order is used. For lost IMG_1.jpg with copy.jpg
        /// and img_1.JPG both matching, img_1.JPG is returned. With copy.jpg and copy2.jpg,
        /// copy2.jpg is returned. With no candidate, the result is null.
        /// </summary>
        private FileInfo GetLostImageFileInfo(FileInfo[] fileInfos, IDAMImageModel lostImage)
        {
            FileInfo sameName = null;
            FileInfo toReplaceName = null;
            var currentName = lostImage.GetFileName();

            for (int i = 0; i < fileInfos.Length; i++)
            {
                FileInfo fileInfo = fileInfos[i];
                if (fileInfo.Length == lostImage.Size && fileInfo.CreationTimeUtc.Ticks == lostImage.DBImage.CreationDate)
                {
                    if (string.Equals(fileInfo.Name, currentName, System.StringComparison.OrdinalIgnoreCase))
                    {
                        sameName = fileInfo;
                        break;
                    }

                    toReplaceName = fileInfo;
                }
            }

            return sameName ?? toReplaceName;
        }

        public async Task LocateImageWithNewFolderExecuteAsync()
        {
            // The dialog also accepts the document extension, but only the directory of the chosen
            // file is used.
            var openFileDialog = FileDialogHelper.CreateOpenFileDialogWithAdditionalExtensions(new[] { SydalinContainer.DocumentExtension });
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                var folderFullPath = Path.GetDirectoryName(openFileDialog.FileName);
                if (!string.IsNullOrEmpty(folderFullPath))
                {
                    var directoryInfo = new DirectoryInfo(folderFullPath);
                    // CanLocateImage limits this command to a single selected model.
                    var selectedModel = _storage.MultiselectedModels.FirstOrDefault();
                    if (!await LocateImageAsync(selectedModel, directoryInfo).ConfigureAwait(false))
                    {
                        ShowMessage(selectedModel.GetFileName());
                    }
                }
            }
        }

        private static void ShowMessage(string selectedImageName)
        {
            MessageBox.Show(
                string.Format("Image {0} is not found in the selected folder.".Translate(), selectedImageName),
                "Image not found".Translate(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private async Task<FolderNodeModel> CreateNewFolder(DirectoryInfo directoryInfo, ProgressInfo progressInfo)
        {
            // Only supported image files are turned into import metadata, read through the EXIF
            // loader.
            var assets = directoryInfo.GetFiles()
                                      .Where(ImageFileTypes.IsFileSupported)
                                      .Select(CreateImportImageData)
                                      .ToList();

            // The imported folder is parented under the storage root folder and wrapped as a
            // one-item list for the importer.
            var folderList = new AddFolderParameters(directoryInfo.FullName, _storage.RootFolder, assets, true, false, false, true)
                            .ToSingleItemList();

            // The reporter writes into the same ProgressInfo that LocateImageAsync published, so
            // import progress shows in the already open progress display.
            var progressReporter = new ImportProgressReporter(progressInfo);
            return await _folderImporter.AddNewFolderAsync(folderList, progressReporter).ConfigureAwait(false);
        }

        private ImageMetadata CreateImportImageData(FileInfo fileInfo)
        {
            return ExivAttributesHelper.GetImageMetadataDTO(_exifLoader, fileInfo);
        }

        public bool CanRemoveFromLostEdits()
        {
            // Removal is offered only inside the lost-edits node and only when something is
            // selected.
            return _storage.MultiselectedModels.HasItems() && _storage.CurrentNode is LostEditsNodeModel;
        }

        public bool CanLocateImage()
        {
            // With a null selection the comparison is null == 1, which yields false.
            return _storage.MultiselectedModels?.Count == 1;
        }

        public void RemoveImages(List<IDAMImageModel> imageModels)
        {
            // Each model's lost flag is cleared first. The models are then removed from the views
            // and the cache, raising the removed event, and finally deleted from the database.
            imageModels.ForEach(x => { x.SetIsLost(false); });

            _imagesManager.RemoveImages(imageModels, raiseImagesRemoved: true, removeFromCache: true);
            _imagesManager.RemoveImagesFromDB(imageModels);
        }
    }
}
