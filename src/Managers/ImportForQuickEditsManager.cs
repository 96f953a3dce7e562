using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Files.Helpers;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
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

        /// <summary>
        /// Raised for opened images, so their files are watched even outside catalog folders.
        /// </summary>
        public event Action<IReadOnlyCollection<IDAMImageModel>> ImagesWithoutFolderAdded;

        public ImportForQuickEditsManager(IImagesManager imagesManager, DAMStorage storage)
        {
            _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
        }

        /// <summary>
        /// Missing files, files that are not supported images (a document that failed to unpack)
        /// and files that cannot be added are skipped, so only images actually opened are returned;
        /// they are announced so their files are watched.
        /// </summary>
        public async Task<List<IDAMImageModel>> AddImagesWithoutFolderAsync(List<string> imagePaths)
        {
            var result = new List<IDAMImageModel>();
            foreach (var imagePath in imagePaths ?? new List<string>())
            {
                if (!File.Exists(imagePath) || !ImageFileTypes.IsFileSupported(imagePath))
                {
                    continue;
                }

                try
                {
                    result.Add(await AddImageAsync(imagePath, null, 0, null).ConfigureAwait(false));
                }
                catch (Exception ex)
                {
                    Log.Warning(ex);
                }
            }

            RaiseImagesWithoutFolderAdded(result);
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
