using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Core.Interfaces;
using Common.Files.Helpers;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Storages;

namespace Sydalin.DAM.Core.Managers
{
    /// <summary>
    /// Adds images opened for a quick edit, which may lie outside every catalog folder. They are
    /// stored under their own directory's path and marked opened, so Opened Images lists them.
    /// </summary>
    public class ImportForQuickEditsManager
    {
        private readonly IImagesManager _imagesManager;
        private readonly DAMStorage _storage;
        private readonly IExifLoader _exifLoader;

        /// <summary>
        /// Raised for opened images, so their files are watched even outside catalog folders.
        /// </summary>
        public event Action<IReadOnlyCollection<IDAMImageModel>> ImagesWithoutFolderAdded;

        public ImportForQuickEditsManager(IImagesManager imagesManager, DAMStorage storage, IExifLoader exifLoader)
        {
            _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _exifLoader = exifLoader.OrThrowIfNull(nameof(exifLoader));
        }

        /// <summary>
        /// Missing files, files that are not supported images (a document that failed to unpack,
        /// an image too small to import) and files that cannot be added are skipped, so only
        /// images actually opened are returned; those newly opened outside catalog folders are
        /// announced so their files are watched.
        /// </summary>
        public async Task<List<IDAMImageModel>> AddImagesWithoutFolderAsync(List<string> imagePaths)
        {
            var result = new List<IDAMImageModel>();
            var newlyOpened = new List<IDAMImageModel>();
            foreach (var imagePath in imagePaths ?? new List<string>())
            {
                if (!File.Exists(imagePath) || !ImageFileTypes.IsFileSupported(imagePath)
                    || !ImportHelper.IsFileSupported(ExivAttributesHelper.GetImageMetadataDTO(_exifLoader, new FileInfo(imagePath))))
                {
                    continue;
                }

                try
                {
                    var wasOpened = _storage.ImageCache.TryGetImageByFileInfo(new FileInfo(imagePath), out var cached) && cached.IsOpened;
                    var imageModel = await AddImageAsync(imagePath, null, 0, null).ConfigureAwait(false);
                    result.Add(imageModel);
                    if (!wasOpened && !NodeManagerHelper.TryGetDirectory(imageModel.PathId, _storage, out _))
                    {
                        newlyOpened.Add(imageModel);
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning(ex);
                }
            }

            RaiseImagesWithoutFolderAdded(newlyOpened);
            return result;
        }

        /// <summary>
        /// Adds the image unpacked from a document: the record is the document's, the history
        /// steps become its states with the active one current.
        /// </summary>
        public Task<IDAMImageModel> AddImageWithoutFolderAsync(string imagePath, List<HistoryStepInfo> historySteps, int activeStepIndex, FileInfo imageDocumentFile)
        {
            return AddImageAsync(imagePath, historySteps, activeStepIndex, imageDocumentFile);
        }

        public void RaiseImagesWithoutFolderAdded(IReadOnlyCollection<IDAMImageModel> images)
        {
            if (images.HasItems())
            {
                ImagesWithoutFolderAdded?.Invoke(images);
            }
        }

        /// <summary>
        /// A file inside a catalog folder is taken through that folder, so it keeps its place
        /// there.
        /// </summary>
        private async Task<IDAMImageModel> AddImageAsync(string imagePath, List<HistoryStepInfo> historySteps, int activeStepIndex, FileInfo imageDocumentFile)
        {
            var filePath = imageDocumentFile?.FullName ?? imagePath;
            var folder = SearchModelHelper.FindFolderModel(_storage.RootFolder, Path.GetDirectoryName(filePath));
            var imageModel = await _imagesManager.GetImageModelAsync(imagePath, folder, historySteps, activeStepIndex, imageDocumentFile).ConfigureAwait(false);
            imageModel.SetOpened(true);
            return imageModel;
        }
    }
}
