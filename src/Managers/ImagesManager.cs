using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using DBCoreWinWrapper;
using Prism.Events;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Infrastructure.Interfaces;

namespace Sydalin.DAM.Core.Managers
{
    /// <summary>
    /// Creates the image models of stored images, one per image: every model lives in the
    /// storage's image cache, keyed by guid and file identifier. Attribute changes are written to
    /// the database here and announced through ImageModelEventsGroup and the DAM events.
    /// </summary>
    public class ImagesManager : IImagesManager
    {
        /// <summary>
        /// How long images removed with delay stay in the database, so that a file that comes
        /// back (an undone move, a remounted drive) finds its record again.
        /// </summary>
        private readonly TimeSpan _removeImagesFromDBDelay = TimeSpan.FromMinutes(2);

        private readonly IDBManager _dbManager;
        private readonly DAMStorage _storage;
        private readonly IPathManager _pathManager;
        private readonly IExifLoader _exifLoader;
        private readonly IOperationManager _operationManager;
        private readonly IImageModelToDocumentBridge _imageDocumentBridge;
        private readonly IDAMPathsProvider _pathsProvider;
        private readonly IEventAggregator _eventAggregator;
        private readonly ImageModelEventsGroup _imageModelEvents;
        private volatile bool _isFoldersImporting;

        /// <summary>
        /// True between the start and the end of a folder import.
        /// </summary>
        public bool IsFoldersImporting => _isFoldersImporting;

        public ImagesManager(
            IDBManager dbManager,
            DAMStorage storage,
            IPathManager pathManager,
            IExifLoader exifLoader,
            IOperationManager operationManager,
            IDAMPathsProvider pathsProvider,
            IEventMediatorContainer mediatorContainer,
            IEventAggregator eventAggregator,
            IImageModelToDocumentBridge imageDocumentBridge)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _pathManager = pathManager.OrThrowIfNull(nameof(pathManager));
            _exifLoader = exifLoader.OrThrowIfNull(nameof(exifLoader));
            _operationManager = operationManager.OrThrowIfNull(nameof(operationManager));
            _pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
            _eventAggregator = eventAggregator.OrThrowIfNull(nameof(eventAggregator));
            _imageModelEvents = mediatorContainer.OrThrowIfNull(nameof(mediatorContainer)).GetEvents<ImageModelEventsGroup>();
            _imageDocumentBridge = imageDocumentBridge.OrThrowIfNull(nameof(imageDocumentBridge));

            _eventAggregator.GetEvent<StartImportFolder>().Subscribe(() => _isFoldersImporting = true, ThreadOption.PublisherThread, true);
            _eventAggregator.GetEvent<FinishImportFolder>().Subscribe(() => _isFoldersImporting = false, ThreadOption.PublisherThread, true);
        }

        #region Removing

        /// <summary>
        /// Marks the images for deletion and takes them out of every node (each node removes its
        /// own copies on the ImagesRemoved event). The database is not touched.
        /// </summary>
        public void RemoveImages(List<IDAMImageModel> images, bool raiseImagesRemoved, bool removeFromCache = true)
        {
            if (!images.HasItems())
            {
                return;
            }

            images.ForEach(x => x.SetMarkedToDelete(true));
            _eventAggregator.GetEvent<DAMEvents.ImagesRemoved>().Publish(new ImagesRemovedArgs(images, raiseImagesRemoved));

            if (removeFromCache)
            {
                _storage.ImageCache.Remove(images);
            }
        }

        public void RemoveImagesFromDB(List<IDAMImageModel> images)
        {
            if (images.HasItems())
            {
                _dbManager.RemoveImages(images.Select(x => x.DBImage).ToList());
            }
        }

        public void RemoveImagesFromCatalogImmediately(List<IDAMImageModel> images)
        {
            RemoveImages(images, true);
            RemoveImagesFromDB(images);
        }

        /// <summary>
        /// The images leave the nodes now; the cache entries and records go after the delay, but
        /// only for images still marked for deletion then (a move clears the mark).
        /// </summary>
        public void RemoveImagesFromCatalogWithDelay(List<IDAMImageModel> images)
        {
            if (!images.HasItems())
            {
                return;
            }

            RemoveImages(images, true, false);
            Task.Delay(_removeImagesFromDBDelay).ContinueWith(_ =>
            {
                var imagesToRemove = images.Where(x => x.IsRemoved).ToList();
                _storage.ImageCache.Remove(imagesToRemove);
                RemoveImagesFromDB(imagesToRemove);
            });
        }

        /// <summary>
        /// Images whose file is gone are removed from the nodes, the cache and the database.
        /// </summary>
        public void CleanDanglingImages(IReadOnlyCollection<IDAMImageModel> images)
        {
            var danglingImages = images?.Where(x => !x.GetIsImageExist()).ToList();
            RemoveImagesFromCatalogImmediately(danglingImages);
        }

        #endregion

        public void RaiseNewImagesAdded(List<IDAMImageModel> images)
        {
            if (images.HasItems())
            {
                _imageModelEvents.NewImagesAdded.Push(images);
            }
        }

        #region Creating models

        public Task<List<IDAMImageModel>> GetExistingImageModelsAsync(DBPathWrapper path)
        {
            return Task.Run(() => GetImageModels(_dbManager.GetImagesForPathSync(path)));
        }

        /// <summary>
        /// Builds a model that is not cached yet. With updateImageState the stored current state
        /// is read and set, as the initial state when isInitialStateSet.
        /// </summary>
        public async Task<IDAMImageModel> CreateDAMImageModelAsync(IDBImageWrapper dbImage, bool isInitialStateSet, bool updateImageState = true)
        {
            var imageModel = CreateImageModel(dbImage, _pathManager.GetPathModelById(dbImage.PathId));
            if (updateImageState)
            {
                var currentState = await _dbManager.GetCurrentImageStateAsync(imageModel).ConfigureAwait(false);
                if (currentState != null)
                {
                    await imageModel.SetCurrentStateAsync(new ImageStateArgs(currentState, false, false, isInitialStateSet)).ConfigureAwait(false);
                }
            }

            return imageModel;
        }

        /// <summary>
        /// The record describes the file on disk: a document opened with its image is stored under
        /// the document's name, size and dates, with the image's dimensions and metadata. New images
        /// get the current import index and date.
        /// </summary>
        public AddNewImageArgs CreateAddImageArgs(FileInfo imageFileInfo, FolderNodeModel parentFolder, FolderPathModel folderPathModel, ImageMetadata imageMetadata, FileInfo imageDocumentFile = null)
        {
            var fileInfo = imageDocumentFile ?? imageFileInfo;
            var importInfo = GetLastImportInfo();
            return new AddNewImageArgs
            {
                FileName = fileInfo.Name,
                FileSize = fileInfo.Length,
                CreationDate = fileInfo.CreationTimeUtc.Ticks,
                ModificationDate = fileInfo.LastWriteTimeUtc.Ticks,
                Width = imageMetadata?.Width ?? 0,
                Height = imageMetadata?.Height ?? 0,
                ExivAttributes = imageMetadata?.Attributes ?? new DBExivImgAttribWrapper(),
                ImportIndex = importInfo.ImportIndex,
                UnixImportDate = importInfo.UnixImportDate,
                PathModel = (folderPathModel ?? parentFolder?.FolderPathModel)?.DBPath
            };
        }

        /// <summary>
        /// Adds the image to the database and the cache. For a document the image itself is
        /// copied into the app resource folder, because the file it was unpacked to is temporary.
        /// The history steps become the image's states, the active one current.
        /// </summary>
        public IDAMImageModel CreateNewImage(string imagePath, FolderNodeModel parentFolder, FolderPathModel folderPathModel,
            List<HistoryStepInfo> historySteps, int activeStepIndex, FileInfo imageDocumentFile)
        {
            var imageFileInfo = new FileInfo(imagePath);
            var pathModel = folderPathModel ?? parentFolder?.FolderPathModel;
            var imageMetadata = ExivAttributesHelper.GetImageMetadataDTO(_exifLoader, imageFileInfo);
            var dbImage = _dbManager.AddImageSync(CreateAddImageArgs(imageFileInfo, parentFolder, pathModel, imageMetadata, imageDocumentFile));
            var imageModel = CreateImageModel(dbImage, pathModel);

            if (imageDocumentFile != null)
            {
                var resourceFileName = imageModel.Guid + imageFileInfo.Extension;
                File.Copy(imagePath, Path.Combine(_pathsProvider.GetAppResourcePath(), resourceFileName), true);
                imageModel.SetImageOriginalPath(resourceFileName);
            }

            _storage.ImageCache.TryAdd(imageModel);
            SetHistorySteps(imageModel, historySteps, activeStepIndex);
            return imageModel;
        }

        /// <summary>
        /// The latest import stored in the catalog; index 0 at time 0 when there is none.
        /// </summary>
        public async Task<ImportInformationDataModel> GetCurrentImportInfoAsync()
        {
            var importInfo = await _dbManager.GetCurrentImportInfoAsync().ConfigureAwait(false);
            return new ImportInformationDataModel(importInfo?.ImportIndex ?? 0, importInfo?.ImportDate ?? 0);
        }

        /// <summary>
        /// Cached models are reused; records without one get a new model, whose current state is
        /// then loaded in the background.
        /// </summary>
        public List<IDAMImageModel> GetImageModels(List<IDBImageWrapper> dbImages)
        {
            var newModels = new List<IDAMImageModel>();
            var result = new List<IDAMImageModel>();
            if (dbImages == null)
            {
                return result;
            }

            foreach (var dbImage in dbImages)
            {
                result.Add(_storage.ImageCache.GetOrAddByGuid(dbImage.Guid, guid =>
                {
                    var imageModel = CreateImageModel(dbImage, _pathManager.GetPathModelById(dbImage.PathId));
                    newModels.Add(imageModel);
                    return imageModel;
                }));
            }

            if (newModels.Any())
            {
                SetCurrentImagesStatesAsync(newModels).DontAwait();
            }

            return result;
        }

        public Task<IDAMImageModel> GetImageModelAsync(string path, FolderNodeModel parentFolder)
        {
            return GetImageModelAsync(path, parentFolder, null, 0, null);
        }

        /// <summary>
        /// The model of the file (the document when given, else the image): from the cache, else
        /// from its stored record, else a new record. A parent folder gives the path record; without
        /// one the file's directory is looked up or added. Given history steps replace the current
        /// state.
        /// </summary>
        public async Task<IDAMImageModel> GetImageModelAsync(string imagePath, FolderNodeModel parentFolder,
            List<HistoryStepInfo> historySteps, int activeStepIndex, FileInfo imageDocumentFile)
        {
            var filePath = imageDocumentFile?.FullName ?? imagePath;
            if (!_storage.ImageCache.TryGetImageByFileInfo(new FileInfo(filePath), out var imageModel))
            {
                var pathModel = parentFolder?.FolderPathModel ?? await _pathManager.GetPathModelWithoutFolderAsync(filePath).ConfigureAwait(false);
                var dbImage = await _dbManager.GetImageAsync(filePath, pathModel).ConfigureAwait(false);
                if (dbImage == null)
                {
                    return CreateNewImage(imagePath, parentFolder, pathModel, historySteps, activeStepIndex, imageDocumentFile);
                }

                imageModel = await CreateNewImageAsync(dbImage).ConfigureAwait(false);
                await SetCurrentImagesStatesAsync(imageModel.ToSingleItemList()).ConfigureAwait(false);
            }

            SetHistorySteps(imageModel, historySteps, activeStepIndex);
            return imageModel;
        }

        /// <summary>
        /// Returns null, after logging, when the record cannot be turned into a model.
        /// </summary>
        public async Task<IDAMImageModel> CreateNewImageAsync(IDBImageWrapper dbImage)
        {
            if (_storage.ImageCache.TryGetImageModelByGuid(dbImage.Guid, out var existingModel))
            {
                return existingModel;
            }

            try
            {
                var imageModel = await CreateDAMImageModelAsync(dbImage, true, false).ConfigureAwait(false);
                _storage.ImageCache.TryAdd(imageModel);
                return imageModel;
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Refreshes the current node's gallery with all its visible images, unless image states
        /// are still loading (the nodes then refresh themselves), and navigates as asked.
        /// </summary>
        public void UpdateImagesInGallery(bool needNavigateToGallery, bool isStateLoading, bool switchToEditMode = false)
        {
            var currentNode = _storage.CurrentNode;
            if (currentNode != null && !isStateLoading)
            {
                currentNode.RaiseGalleryImagesUpdated(currentNode.GetAllVisibleNodeImages(), ImagesUpdateModeEnum.Replace);
            }

            if (switchToEditMode)
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.ImageEditor2);
            }
            else if (needNavigateToGallery)
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Gallery);
            }
        }

        public Task<bool> SetCurrentImagesStatesAsync(List<IDAMImageModel> imageModels)
        {
            return _dbManager.SetCurrentImagesStateAsync(imageModels);
        }

        #region Attributes

        public void SetImagesColorAttribute(List<IDAMImageModel> imageModels, ImageColorType colorType)
        {
            imageModels.ForEach(x => x.SetColorType(colorType));
            SaveImagesAttributes(imageModels);
        }

        public void SetImagesRatingAttribute(List<IDAMImageModel> imageModels, int rating)
        {
            imageModels.ForEach(x => x.SetRating(rating));
            SaveImagesAttributes(imageModels);
        }

        /// <summary>
        /// Stores the ratings the models already hold.
        /// </summary>
        public void UpdateImagesRatingAttribute(List<IDAMImageModel> imageModels)
        {
            SaveImagesAttributes(imageModels);
        }

        public void SetImagesFlagAttribute(List<IDAMImageModel> imageModels, ImageFlagType flagType)
        {
            imageModels.ForEach(x => x.SetImageFlag(flagType));
            SaveImagesAttributes(imageModels);
        }

        /// <summary>
        /// Folders and albums move the images between their visible and trashed sets on the
        /// ImagesTrashedChanged event; the caller updates the gallery of the current node.
        /// </summary>
        public void SetImagesTrashedAttribute(List<IDAMImageModel> imageModels, bool isTrashed)
        {
            imageModels.ForEach(x => x.SetTrashed(isTrashed));
            SaveImagesAttributes(imageModels);
            _eventAggregator.GetEvent<DAMEvents.ImagesTrashedChanged>().Publish(new ImagesTrashedArgs(imageModels, false));
        }

        public void SetImagesTrashedDateAttribute(List<IDAMImageModel> imageModels, long trashedDate)
        {
            imageModels.ForEach(x => x.SetTrashedDate(trashedDate));
            SaveImagesAttributes(imageModels);
        }

        /// <summary>
        /// The lost flag is part of the file identifier, so the cache keys are refreshed.
        /// </summary>
        public void SetImagesLostAttribute(List<IDAMImageModel> lostImages, bool isLost)
        {
            if (!lostImages.HasItems())
            {
                return;
            }

            foreach (var image in lostImages)
            {
                image.SetIsLost(isLost);
                _storage.ImageCache.RefreshImageKey(image);
            }

            SaveImagesAttributes(lostImages);
            _imageModelEvents.LostUpdated.Push(lostImages);
            _imageModelEvents.ImagesChanged.Push(lostImages);
        }

        #endregion

        /// <summary>
        /// Points the lost images at the folder's path (their files were renamed by the caller if
        /// needed) and clears the lost flag; their old folders let them go, and the folder takes
        /// them on LostUpdated.
        /// </summary>
        public void LocateImages(List<IDAMImageModel> lostImages, FolderNodeModel folderNodeModel)
        {
            var pathModel = folderNodeModel?.FolderPathModel;
            if (!lostImages.HasItems() || pathModel == null)
            {
                return;
            }

            foreach (var oldFolderImages in lostImages.GroupBy(x => x.PathId).Where(x => x.Key != pathModel.Id))
            {
                if (NodeManagerHelper.TryGetDirectory(oldFolderImages.Key, _storage, out var oldFolder))
                {
                    oldFolder.RemoveImagesFromNode(oldFolderImages.ToList());
                }
            }

            ChangeImagesFolder(lostImages, pathModel);
            SetImagesLostAttribute(lostImages, false);
        }

        /// <summary>
        /// Points the images (their files already in the folder) at the folder's path in the
        /// catalog, the models and the cache.
        /// </summary>
        public void ChangeImagesFolder(List<IDAMImageModel> images, FolderPathModel pathModel)
        {
            // Removed first, while the cache still files the images under their old path.
            _storage.ImageCache.Remove(images);
            _dbManager.ChangeImagesFolderSync(images, pathModel);

            foreach (var image in images)
            {
                image.DBImage.PathId = pathModel.Id;
                image.GetPath().FolderPathModel = pathModel;
                image.SetMarkedToDelete(false);
                image.UpdateAccessibility(true);
                image.RefreshKey();
                _storage.ImageCache.TryAdd(image);
            }
        }

        public bool HasImages()
        {
            return _storage.ImageCache.HasItems();
        }

        public int GetTotalImagesCount()
        {
            return _storage.ImageCache.Count();
        }

        public bool GetIsAnyRootPathOpenedImages(string path)
        {
            var volume = _pathManager.GetVolumeModelForPath(path);
            return _dbManager.GetOpenedImagesForRootPathSync(volume.GetPathWithoutVolume(path), volume.VolumeId).HasItems();
        }

        /// <summary>
        /// For each image with its file missing: on an unreachable folder (a removed drive) it is
        /// only shown inaccessible; an edited or open image becomes lost, so its edits are kept
        /// under Lost Edits; any other image is removed from the catalog. An image whose file is
        /// back stops being lost.
        /// </summary>
        public void ValidateImages(CatalogNodeModel node, IEnumerable<IDAMImageModel> images, CancellationToken token)
        {
            if (images == null)
            {
                return;
            }

            var lostImages = new List<IDAMImageModel>();
            var foundImages = new List<IDAMImageModel>();
            var removedImages = new List<IDAMImageModel>();

            foreach (var image in images.ToList())
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                var isImageExist = image.GetIsImageExist();
                var folderPathModel = image.GetPath().FolderPathModel;
                folderPathModel.RefreshDirectoryAccessibility();
                var isPathAccessible = folderPathModel.IsAccessible;
                image.UpdateAccessibility(isImageExist);

                if (isImageExist)
                {
                    if (image.IsLost)
                    {
                        foundImages.Add(image);
                    }
                }
                else if (isPathAccessible && !image.IsLost)
                {
                    if (image.GetImageWasEdited() || image.IsOpened)
                    {
                        lostImages.Add(image);
                    }
                    else
                    {
                        removedImages.Add(image);
                    }
                }
            }

            SetImagesLostAttribute(lostImages, true);
            SetImagesLostAttribute(foundImages, false);
            RemoveImagesFromCatalogImmediately(removedImages);
        }

        private IDAMImageModel CreateImageModel(IDBImageWrapper dbImage, FolderPathModel folderPathModel)
        {
            return new DAMImageModel(_exifLoader, dbImage, _dbManager, _operationManager, _imageDocumentBridge,
                folderPathModel, _pathsProvider, _imageModelEvents);
        }

        /// <summary>
        /// The history steps become the image's stored states and the active one is made current.
        /// </summary>
        private void SetHistorySteps(IDAMImageModel imageModel, List<HistoryStepInfo> historySteps, int activeStepIndex)
        {
            if (!historySteps.HasItems())
            {
                return;
            }

            var states = _dbManager.CreateImageStates(historySteps);
            imageModel.AddStates(states);
            imageModel.SetCurrentState(new ImageStateArgs(states[activeStepIndex], true, false, false));
        }

        private void SaveImagesAttributes(IEnumerable<IDAMImageModel> imageModels)
        {
            _dbManager.UpdateImagesAttributes(imageModels.Select(x => x.DBImage.UserAttributes).ToList());
        }

        /// <summary>
        /// The import that new images belong to; read from the catalog the first time.
        /// </summary>
        private ImportInformationDataModel GetLastImportInfo()
        {
            return _storage.LastImportInfo ?? (_storage.LastImportInfo = GetCurrentImportInfoAsync().Result);
        }
    }
}
