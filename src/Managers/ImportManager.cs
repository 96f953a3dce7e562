using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Files.Helpers;
using Common.Infrastructure.DataModels.Abstract;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using DBCoreWinWrapper;
using Prism.Events;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;

namespace Sydalin.DAM.Core.Managers
{
    /// <summary>
    /// Adds image files found on disk to a folder node and the catalog. Each import gets a new
    /// import index (shown under Recently Added); a folder import started by the importer counts
    /// as one import, however many folders it adds.
    /// </summary>
    public class ImportManager
    {
        private readonly object _importSync = new object();
        private readonly IImagesManager _imagesManager;
        private readonly IDBManager _dbManager;
        private readonly IExifLoader _exifLoader;
        private readonly DAMStorage _storage;
        private readonly IEventAggregator _eventAggregator;

        public ImportManager(IImagesManager imagesManager, IDBManager dbManager, IExifLoader exifLoader, DAMStorage storage, IEventAggregator eventAggregator)
        {
            _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _exifLoader = exifLoader.OrThrowIfNull(nameof(exifLoader));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _eventAggregator = eventAggregator.OrThrowIfNull(nameof(eventAggregator));

            _eventAggregator.GetEvent<StartImportFolder>().Subscribe(IncrementImport, ThreadOption.PublisherThread, true);
            // The import counter belongs to the open catalog.
            _eventAggregator.GetEvent<DAMEvents.CatalogChanged>().Subscribe(_ => _storage.LastImportInfo = null, ThreadOption.PublisherThread, true);
        }

        /// <summary>
        /// Imports files already filtered for the folder. A file that belongs to a lost image is
        /// linked back to that image instead of being added twice. Cancellation ends the import
        /// quietly. True when new images were added.
        /// </summary>
        public bool AddValidatedDataToFolder(FolderNodeModel folderModel, List<FileInfo> files, CancellationToken token, bool startImport = true)
        {
            if (folderModel == null || !files.HasItems())
            {
                return false;
            }

            try
            {
                var lostImages = new List<IDAMImageModel>();
                var newFiles = new List<FileInfo>();
                foreach (var file in files)
                {
                    if (_storage.ImageCache.TryGetLostImageByFileInfo(file, out var lostImage))
                    {
                        lostImages.Add(lostImage);
                    }
                    else
                    {
                        newFiles.Add(file);
                    }
                }

                _imagesManager.LocateImages(lostImages, folderModel);
                var imagesMetadata = newFiles.Select(ReadMetadata).Where(ImportHelper.IsFileSupported);
                return AddImages(folderModel, imagesMetadata, null, token, true, startImport).Count > 0;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds images whose metadata is already read, ticking the reporter per image; throws
        /// OperationCanceledException when cancelled.
        /// </summary>
        public void AddImagesToFolder(FolderNodeModel folderModel, IEnumerable<ImageMetadata> imagesMetadata, ProgressReporter progressReporter, CancellationToken token)
        {
            AddImages(folderModel, imagesMetadata, progressReporter, token, true);
        }

        /// <summary>
        /// Reads the images' metadata and adds the supported ones, ticking the reporter per file.
        /// Documents are counted only: a document needs the editor to unpack it, so it is added
        /// when it is opened (ImportForQuickEditsManager). The work is done before it returns,
        /// because with updateGallery false the caller refreshes the gallery right after.
        /// </summary>
        public Task AddImagesToFolderAsync(FolderNodeModel folderModel, CancellationToken token, List<FileInfo> images, List<FileInfo> documents, bool updateGallery, ProgressReporter progressReporter)
        {
            try
            {
                var imagesMetadata = images.Select(ReadMetadata)
                                           .Where(x => IsSupportedWithProgress(x, progressReporter));
                AddImages(folderModel, imagesMetadata, progressReporter, token, updateGallery);
                documents?.ForEach(x => progressReporter?.ReportProgress());
            }
            catch (OperationCanceledException)
            {
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds one file (an exported or received image) unless it is not a supported image or
        /// the folder already holds it; without startImport it joins the import already started.
        /// True when it was added.
        /// </summary>
        public Task<bool> AddImagesToFolderAsync(FolderNodeModel folderModel, FileInfo file, bool startImport = true)
        {
            return Task.Run(() => ImageFileTypes.IsFileSupported(file) && SearchModelHelper.FindImageModel(folderModel, file.FullName) == null
                && AddValidatedDataToFolder(folderModel, file.ToSingleItemList(), CancellationToken.None, startImport));
        }

        private List<IDAMImageModel> AddImages(FolderNodeModel folderModel, IEnumerable<ImageMetadata> imagesMetadata, ProgressReporter progressReporter, CancellationToken token, bool updateGallery, bool startImport = true)
        {
            var pathModel = folderModel?.FolderPathModel;
            var addImageArgs = new List<AddNewImageArgs>();
            if (pathModel == null || imagesMetadata == null)
            {
                return new List<IDAMImageModel>();
            }

            foreach (var imageMetadata in imagesMetadata)
            {
                token.ThrowIfCancellationRequested();
                if (addImageArgs.Count == 0 && startImport)
                {
                    StartImport();
                }

                addImageArgs.Add(_imagesManager.CreateAddImageArgs(imageMetadata.FileInfo, folderModel, pathModel, imageMetadata));
                progressReporter?.ReportProgress();
            }

            if (addImageArgs.Count == 0)
            {
                return new List<IDAMImageModel>();
            }

            var dbImages = _dbManager.AddImagesToFolder(addImageArgs, folderModel.DBFolder, pathModel.DBPath);
            var imageModels = _imagesManager.GetImageModels(dbImages);
            folderModel.AddChildImageModels(imageModels, updateGallery);

            _imagesManager.RaiseNewImagesAdded(imageModels);
            return imageModels;
        }

        private ImageMetadata ReadMetadata(FileInfo file)
        {
            try
            {
                return ExivAttributesHelper.GetImageMetadataDTO(_exifLoader, file);
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
                return null;
            }
        }

        /// <summary>
        /// Unsupported files tick the reporter here, as supported ones are ticked when added.
        /// </summary>
        private static bool IsSupportedWithProgress(ImageMetadata imageMetadata, ProgressReporter progressReporter)
        {
            var isSupported = ImportHelper.IsFileSupported(imageMetadata);
            if (!isSupported)
            {
                progressReporter?.ReportProgress();
            }

            return isSupported;
        }

        internal void StartImport()
        {
            if (!_imagesManager.IsFoldersImporting)
            {
                IncrementImport();
            }
        }

        /// <summary>
        /// Starts a new import now: the next index, dated now, announced to Recently Added.
        /// </summary>
        private void IncrementImport()
        {
            int importIndex;
            lock (_importSync)
            {
                var importInfo = _storage.LastImportInfo ?? (_storage.LastImportInfo = _imagesManager.GetCurrentImportInfoAsync().Result);
                importInfo.IncrementImport();
                importInfo.SetImportDateTime(DateTimeOffset.UtcNow);
                importIndex = importInfo.ImportIndex;
            }

            _eventAggregator.GetEvent<DAMEvents.ImportIndexIncremented>().Publish(importIndex);
        }
    }
}
