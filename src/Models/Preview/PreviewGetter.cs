/*
 * Resolves preview images for image models from one of three sources, tried in order: an in-memory
 * cache, a disk cache under the current catalog folder, and a fresh render from the image itself.
 * Memory and disk entries share one preview id, built from the model Guid, the pixel size that
 * PreviewContext gives for the PreviewSizeEnum, and the current state hash, so each edit state of
 * an image has its own entries. A disk hit is copied into the memory cache and then read back from
 * there, and a fresh render is written to both caches. Results reach the caller either as a return
 * value or through the parameters' PreviewAction callback. When nothing can be produced at the
 * requested size, a smaller cached size is used by stepping down PreviewSizeEnum.
 */
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Models;
using Common.Core.Models.Document;
using Common.Core.Utils;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Image;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Infrastructure.Interfaces;
using MiplWrapper;
using Prism.Events;
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Unity;
using Unity.Injection;
using PriorityEnum = Common.Infrastructure.Enums.PriorityEnum;

///<inheritdoc cref="Interfaces.IPreviewGetter"/>
namespace Sydalin.DAM.Core.Models.Preview
{
    public class PreviewGetter : IPreviewGetter
    {
        /// <summary>
        /// Unity builds the getter through this constructor. Every dependency is null-checked with
        /// OrThrowIfNull except eventAggregator, which is stored as given and only passed on to
        /// each PreviewProcessor.
        /// </summary>
        [InjectionConstructor]
        public PreviewGetter(ICacheManager cacheManager, IDAMCatalogPathsProvider catalogPathsProvider, IPreviewLoader previewLoader, IFiltersInfo filtersInfo, 
            IWorkspacesList workspacesList, 
            IPreviewMemoryCache previewMemoryCache, IPreviewDiskCacheManager previewDiskCache, IResultFactory factory, 
            IFiltersGroupFactory filtersGroupFactory, IHistoryStateLoader historyStateLoader,
            IImageSizeCalculator imageSizeCalculator, IEventAggregator eventAggregator)
        {
            _imageSizeCalculator = imageSizeCalculator.OrThrowIfNull(nameof(imageSizeCalculator));
            _historyStateLoader = historyStateLoader.OrThrowIfNull(nameof(historyStateLoader));
            _filtersGroupFactory = filtersGroupFactory.OrThrowIfNull(nameof(filtersGroupFactory));

            _cacheManager = cacheManager.OrThrowIfNull(nameof(cacheManager));
            _catalogPathsProvider = catalogPathsProvider.OrThrowIfNull(nameof(catalogPathsProvider));
            _previewLoader = previewLoader.OrThrowIfNull(nameof(previewLoader));
            _filtersInfo = filtersInfo.OrThrowIfNull(nameof(filtersInfo));
            _workspacesList = workspacesList.OrThrowIfNull(nameof(workspacesList));

            _previewMemoryCache = previewMemoryCache.OrThrowIfNull(nameof(previewMemoryCache));
            _previewDiskCacheManager = previewDiskCache.OrThrowIfNull(nameof(previewDiskCache));
            _factory = factory.OrThrowIfNull(nameof(factory));

            _eventAggregator = eventAggregator;
        }

        private readonly IImageSizeCalculator _imageSizeCalculator;

        // This constant is for SaveToDisk priority.
        private const PriorityEnum PrioritySaveToDisk = (PriorityEnum)900;
        private readonly ICacheManager _cacheManager;
        private readonly IDAMCatalogPathsProvider _catalogPathsProvider;
        private readonly IPreviewDiskCacheManager _previewDiskCacheManager;
        private readonly IPreviewMemoryCache _previewMemoryCache;
        private readonly IHistoryStateLoader _historyStateLoader;
        private readonly IFiltersGroupFactory _filtersGroupFactory;
        private readonly IPreviewLoader _previewLoader;
        private readonly IFiltersInfo _filtersInfo;
        private readonly IWorkspacesList _workspacesList;
        private readonly IResultFactory _factory;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Set by Unity property injection after the constructor has run, so neither property is
        /// available inside the constructor. Every preview image built here goes through this
        /// factory.
        /// </summary>
        [Dependency]
        public IPreviewImageFactory PreviewImageFactory { get; set; }

        /// <summary>
        /// Maps PreviewSizeEnum values to pixel sizes. Those sizes feed both the preview ids and
        /// the processing sizes.
        /// </summary>
        [Dependency]
        public PreviewContext PreviewContext { get; set; }

        #region IPreviewManager

        /// <summary>
        /// Is preview exists in memory cache
        /// </summary>
        /// <param name="model">Model</param>
        /// <param name="previewSize">Size of preview image</param>
        /// <returns>true if exists</returns>
        public bool IsPreviewInMemoryCache(IDAMImageModel model, PreviewSizeEnum previewSize)
        {
            // A null model gives false. Otherwise the id is built the same way as in GetPreviewId,
            // so the check matches what the other methods store.
            var hasPreview = false;
            if (model != null)
            {
                int size = PreviewContext.GetPreviewSize(previewSize);
                var id = PreviewNameGenerator.GetCachePreviewId(model.Guid, size, model.CurrentState?.Hash);
                hasPreview = _previewMemoryCache.ContainsInCache(id, previewSize);
            }

            return hasPreview;
        }

        /// <summary>
        /// Also runs after every preview added to the disk cache.
        /// </summary>
        public void CleanDiskCache()
        {
            _previewDiskCacheManager.CleanOldPreviews();
        }

        /// <summary>
        /// Checks the disk cache and then renders from the file; the memory cache is not consulted.
        /// A disk hit calls PreviewAction inside TryGetPreviewFromDiskCacheAsync and also fills the
        /// memory cache. A render fills both caches before the callback runs here.
        /// </summary>
        public async Task LoadPreviewToMemoryCacheAsync(ImageGetPreviewParameters parameters, CancellationToken cancellationToken)
        {
            if (parameters?.Model == null)
            {
                return;
            }

            if (await TryGetPreviewFromDiskCacheAsync(parameters))
            {
                return;
            }

            if (TryGetPreviewFromFile(parameters, cancellationToken, out var previewData))
            {
                parameters.PreviewAction?.Invoke(previewData);
            }
        }

        /// <summary>
        /// Tries the cache at the requested size and recurses to each smaller PreviewSizeEnum until
        /// one hits or TryGetPrevious finds no smaller value. The callback-less parameters stop
        /// cache lookups from calling PreviewAction. The returned model carries the size that
        /// actually hit, with the force-update flag set to false.
        /// </summary>
        private async Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromCacheAsync(IDAMImageModel model, PreviewSizeEnum requestedSize, Func<ImageGetPreviewParameters, string, Task<IPreviewImage>> cacheGetter)
        {
            string previewId = GetPreviewId(model, requestedSize);
            ImageGetPreviewParameters parameters = new ImageGetPreviewParameters(model, requestedSize, null, false);
            if (cacheGetter != null)
            {
                var previewImage = await cacheGetter(parameters, previewId);

                if (previewImage != null)
                {
                    return new ImagePreviewDataModel(model.Guid, previewImage, requestedSize, model.CurrentState?.Hash, false);
                }

                // For example, a miss at one size retries at the next smaller enum value with a
                // freshly built id for that size, which contains the same Guid and hash.
                if (requestedSize.TryGetPrevious(out var previousSize))
                {
                    return await GetEqualOrLesserPreviewFromCacheAsync(model, previousSize, cacheGetter);
                }
            }

            // Reached when cacheGetter is null or no size down the chain is cached.
            return null;
        }

        /// <summary>
        /// Gets the MiplImage preview
        /// </summary>
        /// <param name="model">Image model</param>
        /// <param name="previewSize">Preview size</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>MiplImage</returns>
        public IMiplImage GetMiplImagePreview(IDAMImageModel model, PreviewSizeEnum previewSize, CancellationToken cancellationToken)
        {
            // Reads only an already-saved preview file for the current state hash. It never
            // renders, so it returns null when cancellation was requested or no such file exists.
            IMiplImage miplImage = null;

            int size = PreviewContext.GetPreviewSize(previewSize);
            // The processing size is computed before the cancellation check. It divides by the
            // model height.
            var previewProcessingSize = GetPreviewProcessingSize(model, size);

            if (!cancellationToken.IsCancellationRequested)
            {
                miplImage = GetPreviewCurrentMiplImage(model, previewProcessingSize, size).GetData();
            }

            return miplImage;
        }

        public Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromMemoryCacheAsync(IDAMImageModel model, PreviewSizeEnum requestedSize)
        {
            return GetEqualOrLesserPreviewFromCacheAsync(model, requestedSize, GetPreviewFromMemoryCacheAsync);
        }

        public Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromDiskCacheAsync(IDAMImageModel model, PreviewSizeEnum requestedSize)
        {
            return GetEqualOrLesserPreviewFromCacheAsync(model, requestedSize, GetPreviewFromDiskCacheAsync);
        }

        /// <summary>
        /// A force update skips both caches and renders again. If rendering fails, the fallback
        /// searches only the memory cache at equal or smaller sizes. That means the returned image
        /// may be smaller than requested, or null. The parameters and their model are not
        /// null-checked here.
        /// </summary>
        public async Task<IPreviewImage> GetPreviewAsync(ImageGetPreviewParameters parameters, CancellationToken cancellationToken)
        {
            string previewId = GetPreviewId(parameters.Model, parameters.PreviewSize);

            if (!parameters.IsForceUpdate)
            {
                var previewImage = await GetPreviewFromMemoryCacheAsync(parameters, previewId);

                if (previewImage != null)
                {
                    return previewImage;
                }

                previewImage = await GetPreviewFromDiskCacheAsync(parameters, previewId);
                if (previewImage != null)
                {
                    return previewImage;
                }
            }

            // A successful render has already been added to both caches by GetPreviewFromFile.
            if (TryGetPreviewFromFile(parameters, cancellationToken, out var previewData))
            {
                return previewData.Preview;
            }

            previewData = await GetEqualOrLesserPreviewFromMemoryCacheAsync(parameters.Model, parameters.PreviewSize);
            return previewData?.Preview;
        }

        /// <summary>
        /// Delivers the result only through PreviewAction, not as a return value. A null parameters
        /// object or model is ignored.
        /// </summary>
        public async Task UpdatePreview(ImageGetPreviewParameters parameters, CancellationToken cancellationToken)
        {
            if (parameters?.Model == null)
            {
                return;
            }

            // The || short-circuits, so the disk cache is read only on a memory miss. Each Try
            // method invokes PreviewAction itself on a hit, which is why a hit returns at once.
            if (!parameters.IsForceUpdate &&
                (await TryGetPreviewFromMemoryCacheAsync(parameters) ||
                await TryGetPreviewFromDiskCacheAsync(parameters)))
            {
                return;
            }

            if (!TryGetPreviewFromFile(parameters, cancellationToken, out var previewData))
            {
                // Unlike GetPreviewAsync, this fallback searches the disk cache at equal or
                // smaller sizes. Any hit is also copied into the memory cache along the way.
                previewData = await GetEqualOrLesserPreviewFromDiskCacheAsync(parameters.Model, parameters.PreviewSize);
            }

            if (previewData != null)
            {
                parameters.PreviewAction?.Invoke(previewData);
            }
        }
        #endregion

        #region Private Methods

        private void AddPreviewToMemoryCache(byte[] preview, string previewId, PreviewSizeEnum previewSize)
        {
            _previewMemoryCache.AddImageToCache(preview, previewId, previewSize);
        }

        /// <summary>
        /// Does nothing when there is no current catalog folder. Otherwise it queues the image to
        /// be saved at PrioritySaveToDisk and then runs old-preview cleanup.
        /// </summary>
        private void AddPreviewToDiskCache(IPreviewImage preview, string previewId, string imageGuid, PreviewSizeEnum previewSize)
        {
            if (_catalogPathsProvider.TryGetCurrentCatalogFolderPath(out var currentCatalogPath))
            {
                string previewFile = PreviewNameGenerator.GetPreviewFilePathById(currentCatalogPath, previewId);
                _previewDiskCacheManager.AddImage(preview, previewFile, previewId, imageGuid, previewSize, PrioritySaveToDisk);

                CleanDiskCache();
            }
        }

        /// <summary>
        /// Runs synchronously and wraps the result in a completed Task. Each hit builds a new
        /// IPreviewImage from the cached bytes.
        /// </summary>
        private Task<IPreviewImage> GetPreviewFromMemoryCacheAsync(ImageGetPreviewParameters parameters, string previewId)
        {
            // GetBitmapCacheOptionBySize gives OnLoad for every size.
            BitmapCacheOption bitmapCacheOption = GetBitmapCacheOptionBySize(parameters.PreviewSize);

            var previewData = _previewMemoryCache.GetPreview(previewId, parameters.PreviewSize);

            IPreviewImage previewImage = null;

            if (previewData != null)
            {
                previewImage = PreviewImageFactory.CreatePreview(previewData, bitmapCacheOption);
            }

            return Task.FromResult(previewImage);
        }

        /// <summary>
        /// Expects non-null parameters and model, since Model.Guid is read without a check. The id
        /// matches the one from GetPreviewId. On a hit it calls PreviewAction with the requested
        /// size and returns true.
        /// </summary>
        public async Task<bool> TryGetPreviewFromMemoryCacheAsync(ImageGetPreviewParameters parameters)
        {
            int size = PreviewContext.GetPreviewSize(parameters.PreviewSize);
            var previewId = PreviewNameGenerator.GetCachePreviewId(parameters.Model.Guid, size, parameters.Model.CurrentState?.Hash);
            var previewImage = await GetPreviewFromMemoryCacheAsync(parameters, previewId);

            if (previewImage != null)
            {
                var imagePreviewModel = new ImagePreviewDataModel(parameters.Model.Guid, previewImage, parameters.PreviewSize, parameters.Model.CurrentState?.Hash, parameters.IsForceUpdate);
                parameters.PreviewAction?.Invoke(imagePreviewModel);
                return true;
            }

            return false;
        }

        /// <summary>
        /// A disk hit is first stored in the memory cache and then decoded through the memory path.
        /// So the image comes from whatever the memory cache returns, and the result is null if
        /// that lookup misses. With no current catalog folder, the result is null.
        /// </summary>
        private async Task<IPreviewImage> GetPreviewFromDiskCacheAsync(ImageGetPreviewParameters parameters, string previewId)
        {
            IPreviewImage result = null;

            if (_catalogPathsProvider.TryGetCurrentCatalogFolderPath(out string currentCatalogPath))
            {
                string previewFile = PreviewNameGenerator.GetPreviewFilePathById(currentCatalogPath, previewId);

                var previewBytes = await _previewDiskCacheManager.GetPreviewFromDiskCacheAsync(previewFile, previewId);
                if (previewBytes != null)
                {
                    AddPreviewToMemoryCache(previewBytes, previewId, parameters.PreviewSize);
                    result = await GetPreviewFromMemoryCacheAsync(parameters, previewId);
                }
            }

            return result;
        }

        /// <summary>
        /// Same contract as TryGetPreviewFromMemoryCacheAsync, but reads the disk cache, which also
        /// fills the memory cache on a hit.
        /// </summary>
        public async Task<bool> TryGetPreviewFromDiskCacheAsync(ImageGetPreviewParameters parameters)
        {
            string previewId = GetPreviewId(parameters.Model, parameters.PreviewSize);
            var previewImage = await GetPreviewFromDiskCacheAsync(parameters, previewId);

            if (previewImage != null)
            {
                var imagePreviewModel = new ImagePreviewDataModel(parameters.Model.Guid, previewImage, parameters.PreviewSize, parameters.Model.CurrentState?.Hash, parameters.IsForceUpdate);
                parameters.PreviewAction?.Invoke(imagePreviewModel);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Renders a preview. A non-original current state is rendered with its edits applied;
        /// otherwise the loader scales the image file to the processing size. Only a result with
        /// non-empty bytes is written to the memory and disk caches, under the id the caller passes
        /// in.
        /// </summary>
        private IPreviewImage GetPreviewFromFile(ImageGetPreviewParameters parameters, string previewId, CancellationToken cancellationToken)
        {
            IPreviewImage result;

            // A null CurrentState takes the plain-file branch, the same as an original state.
            if (parameters.Model.CurrentState != null && !parameters.Model.CurrentState.IsOriginal)
            {
                result = GetCurrentStatePreview(parameters, cancellationToken);
            }
            else
            {
                int size = PreviewContext.GetPreviewSize(parameters.PreviewSize);
                Size previewProcessingSize = GetPreviewProcessingSize(parameters.Model, size);
                // The image path comes from the model, and the loader scales the file down to the
                // processing size.
                result = _previewLoader.GetPreview(parameters.Model.GetImagePath(), previewProcessingSize);
            }

            if (result != null)
            {
                var resultBytes = result.GetBytes();
                if (resultBytes.HasItems())
                {
                    AddPreviewToMemoryCache(resultBytes, previewId, parameters.PreviewSize);
                    AddPreviewToDiskCache(result, previewId, parameters.Model.Guid, parameters.PreviewSize);
                    // Runs after both caches have received the bytes.
                    result.UpdateColorContextAsync();
                }
            }

            return result;
        }

        /// <summary>
        /// Renders only when the image file exists and cancellation has not been requested. A null
        /// result from GetPreviewFromFile also gives false with previewData left null.
        /// </summary>
        private bool TryGetPreviewFromFile(ImageGetPreviewParameters parameters, CancellationToken cancellationToken, out IImagePreviewDataModel previewData) {
            previewData = null;
            if (parameters.Model.GetIsImageExist() && !cancellationToken.IsCancellationRequested)
            {
                string previewId = GetPreviewId(parameters.Model, parameters.PreviewSize);
                var previewImage = GetPreviewFromFile(parameters, previewId, cancellationToken);
                if (previewImage != null)
                {
                    previewData = new ImagePreviewDataModel(parameters.Model.Guid, previewImage, parameters.PreviewSize, parameters.Model.CurrentState?.Hash, parameters.IsForceUpdate);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads the unedited base image at the processing size and wraps it in a preview document.
        /// The current state's edits are then applied through a PreviewProcessor created for this
        /// call. The result is null when no base image could be loaded.
        /// </summary>
        private IPreviewImage GetCurrentStatePreview(ImageGetPreviewParameters parameters, CancellationToken cancellationToken)
        {
            int imageSize = PreviewContext.GetPreviewSize(parameters.PreviewSize);
            Size previewSize = GetPreviewProcessingSize(parameters.Model, imageSize);
            var processor = new PreviewProcessor(_previewLoader, _filtersInfo, _workspacesList, _filtersGroupFactory, _historyStateLoader, _imageSizeCalculator, PreviewImageFactory, _eventAggregator);

            var miplImage = GetPreviewMiplImage(parameters.Model, previewSize, imageSize).GetData();
            IPreviewImage preview;
            if (miplImage != null)
            {
                // The document is disposed once GetEditedPreview returns, so the edited preview
                // must not depend on it afterwards.
                using (var document = processor.CreatePreviewDocument(_cacheManager, miplImage, parameters.Model.Guid, cancellationToken))
                {
                    preview = GetEditedPreview(document, parameters, processor);
                }
            }
            else
            {
                return null;
            }

            return preview;
        }

        /// <summary>
        /// Looks only for the saved preview file of the current state hash and does not fall back
        /// to the source image. When the catalog folder or the file is missing, the result is left
        /// unset.
        /// </summary>
        private IResult<IMiplImage> GetPreviewCurrentMiplImage(IDAMImageModel model, Size previewSize, int baseSize)
        {
            var resultPreview = _factory.CreateResult<IMiplImage>();
            {
                if (_catalogPathsProvider.TryGetCurrentCatalogFolderPath(out var currentCatalogPath))
                {
                    string previewPath = PreviewNameGenerator.GetPreviewFilePath(currentCatalogPath, model.Guid, baseSize, model.CurrentState?.Hash);
                    if (File.Exists(previewPath))
                    {
                        var result = _previewLoader.GetThumbnail(previewPath, model.Guid, previewSize, ImageOpenFlagWrapper.MIPL_OPEN_READ_EDITED);
                        resultPreview.SetResult(result);
                    }
                }
            }

            return resultPreview;
        }

        /// <summary>
        /// Uses an empty hash to locate the unedited base preview file and prefers it over the
        /// source image. If loading that preview file returns null and the source exists, it loads
        /// from the source instead. When neither file exists, the result is left unset.
        /// </summary>
        private IResult<IMiplImage> GetPreviewMiplImage(IDAMImageModel model, Size previewSize, int baseSize)
        {
            var resultPreview = _factory.CreateResult<IMiplImage>();
            {
                if (_catalogPathsProvider.TryGetCurrentCatalogFolderPath(out var currentCatalogPath))
                {
                    string previewPath = PreviewNameGenerator.GetPreviewFilePath(currentCatalogPath, model.Guid, baseSize, string.Empty);
                    string path = model.GetImagePath();
                    string preferablePath = File.Exists(previewPath) ? previewPath : path;
                    if (File.Exists(preferablePath))
                    {
                        var result = _previewLoader.GetThumbnail(preferablePath, model.Guid, previewSize, ImageOpenFlagWrapper.MIPL_OPEN_READ_EDITED);
                        if (result == null && preferablePath == previewPath && File.Exists(path))
                        {
                            result = _previewLoader.GetThumbnail(path, model.Guid, previewSize, ImageOpenFlagWrapper.MIPL_OPEN_READ_EDITED);
                        }

                        resultPreview.SetResult(result);
                    }
                }
            }

            return resultPreview;
        }

        /// <summary>
        /// Calls UpdateDatePreviewInDB for the current-state preview id before handing the document
        /// to the processor to render.
        /// </summary>
        private IPreviewImage GetEditedPreview(PreviewImageDocument document, ImageGetPreviewParameters parameters, PreviewProcessor processor)
        {
            int size = PreviewContext.GetPreviewSize(parameters.PreviewSize);
            string previewId = PreviewNameGenerator.GetCachePreviewId(parameters.Model.Guid, size, parameters.Model.CurrentState?.Hash);
            _previewDiskCacheManager.UpdateDatePreviewInDB(previewId);

            var preview = processor.GetEditedPreview(document, parameters);
            return preview;
        }

        /// <summary>
        /// Scales so the height matches baseSize, then enlarges by image height over crop height
        /// when a crop smaller than the image is set. The crop region therefore ends up near
        /// baseSize pixels tall. Example: a 4000x3000 image at baseSize 300 gives scale 0.1 and
        /// size 400x300. A 2000x1500 crop adds a factor of 2, giving 800x600.
        /// </summary>
        private Size GetPreviewProcessingSize(IDAMImageModel model, int baseSize)
        {
            var scale = baseSize / (double)model.Height;
            double additionalScale = 1;

            if (CropHelper.TryGetSize(model.CurrentState?.CropInfo, out var cropImageSize))
            {
                // A crop equal to the full image leaves the extra factor at 1.
                if (cropImageSize.Width != model.Width || cropImageSize.Height != model.Height)
                {
                    additionalScale = model.Height / (double)cropImageSize.Height;
                }
            }

            // Each side is capped at the original dimension, so the processing size never exceeds
            // the source. Values are truncated by the int cast.
            var previewProcessingSize = new Size(Math.Min((int)(model.Width * scale * additionalScale), model.Width),
                        Math.Min((int)(model.Height * scale * additionalScale), model.Height));

            return previewProcessingSize;
        }

        /// <summary>
        /// The same id keys both the memory cache and the disk cache file name.
        /// </summary>
        private string GetPreviewId(IDAMImageModel model, PreviewSizeEnum previewSize)
        {
            int size = PreviewContext.GetPreviewSize(previewSize);
            var previewId = PreviewNameGenerator.GetCachePreviewId(model.Guid, size, model.CurrentState?.Hash);
            return previewId;
        }

        /// <summary>
        /// Returns OnLoad for every preview size.
        /// </summary>
        private BitmapCacheOption GetBitmapCacheOptionBySize(PreviewSizeEnum previewSize)
        {
            return BitmapCacheOption.OnLoad;
        }
        #endregion
    }
}
