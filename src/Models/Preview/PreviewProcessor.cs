/*
 * Builds preview documents and renders edited previews by replaying a saved history step.
 * CreatePreviewDocument creates fresh image state for a preview image, wraps it with a
 * SimpleProcessingManager, and initialises its layers. GetEditedPreview loads the current history
 * step from the document's cache, selects its layer, sizes the canvas, applies crop and
 * orientation, and finally queues the effect rendering on the document's processing manager and
 * waits for it. One SimpleLayersManager, built in the constructor, is shared by every document
 * this instance handles. Failures during replay give null instead of throwing, while cancellation
 * during document creation disposes the document and rethrows.
 */
using Sydalin.DAM.Core.DataModels;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Managers.Special;
using Common.Core.Managers.SpecialProcessing;
using Common.Core.Models;
using Common.Core.Models.Document;
using Common.Core.Models.History;
using Common.Core.Models.Image;
using Common.Core.Operations;
using Common.Core.Operations.Crop;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Image;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Models.FlipRotate;
using Sydalin.DAM.Core.Interfaces;
using MiplWrapper;
using Prism.Events;
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace Sydalin.DAM.Core.Models.Preview
{
    internal class PreviewProcessor : IPreviewProcessor
    {
        private readonly IImageSizeCalculator _imageSizeCalculator;
        private readonly IHistoryStateLoader _historyStateLoader;
        private readonly IPreviewLoader _previewLoader;
        /// <summary>
        /// Created once here and used for every document, so layer operations for all previews go
        /// through the same instance.
        /// </summary>
        private readonly SimpleLayersManager _layersManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPreviewImageFactory _previewImageFactory;

        public PreviewProcessor(
            IPreviewLoader previewLoader,
            IFiltersInfo filtersInfo,
            IWorkspacesList workspacesList,
            IFiltersGroupFactory filtersGroupFactory,
            IHistoryStateLoader historyStateLoader,
            IImageSizeCalculator imageSizeCalculator,
            IPreviewImageFactory previewImageFactory,
            IEventAggregator eventAggregator )
        {
            _previewImageFactory = previewImageFactory;
            _imageSizeCalculator = imageSizeCalculator.OrThrowIfNull( nameof(imageSizeCalculator) );
            _historyStateLoader = historyStateLoader.OrThrowIfNull( nameof(historyStateLoader) );
            _previewLoader = previewLoader.OrThrowIfNull( nameof(previewLoader) );
            // The size calculator has already passed its null check above, so a null argument
            // throws before this instance is built.
            _layersManager = new SimpleLayersManager( filtersInfo, workspacesList, filtersGroupFactory, imageSizeCalculator );
            _eventAggregator = eventAggregator;
        }

        #region Public Methods

        public PreviewImageDocument CreatePreviewDocument(
            ICacheManager cacheManager,
            IMiplImage originalPreview,
            string imageGuid,
            CancellationToken cancellationToken )
        {
            // Each document gets its own storage and image state; nothing here is shared between
            // documents except the layers manager.
            var imageStorage =
                new ImageStorage
                {
                    ImageState = new ImageState( _imageSizeCalculator, _eventAggregator ),
                    ImageInfo = new Common.Core.DataModels.ImageInfo(),
                };

            imageStorage.ImageState.SetImageLoadState( new Common.Core.DataModels.ImageLoadState() );

            var document = new PreviewImageDocument(
                originalPreview,
                new SimpleProcessingManager(),
                cacheManager,
                imageStorage,
                imageGuid,
                cancellationToken );

            // Only cancellation disposes the document here; other exceptions from InitImage pass
            // to the caller.
            try
            {
                _layersManager.InitImage( document, String.Empty, String.Empty, null, cancellationToken );
            }
            catch (OperationCanceledException)
            {
                document.Dispose();
                throw;
            }

            return document;
        }

        public IPreviewImage GetEditedPreview( PreviewImageDocument document, ImageGetPreviewParameters parameters )
        {
            var flipRotateInfo = new FlipRotateInfo();

            // The model's stored orientation value is cast straight to ImageOrientationEnum.
            flipRotateInfo.SetFlipRotateInfo( (ImageOrientationEnum)parameters.Model.CurrentState.ImageOrientation );

            var handler = new PreviewProcessingHandler(
                new Size( parameters.Model.Width, parameters.Model.Height ),
                _previewImageFactory,
                flipRotateInfo );

            // An empty step Guid is treated like a missing one and throws; this runs outside the
            // try below, so it reaches the caller instead of giving null.
            var stepGuid = parameters.Model.CurrentState.Guid.OrNullIfEmpty().OrThrowIfNull( "stepGuid" );

            var filePath = document.CacheManager.GetNameHistoryStepFile( stepGuid );

            try
            {
                var originalSize = document.Original.GetSize();

                var setStepModel = new SetHistoryStepModel( _layersManager, _historyStateLoader );

                // The texture size keeps only the original preview's longer side, and the target
                // size comes from the model's width and height.
                var stepError = setStepModel.SetStep(
                    document,
                    new PreviewDeserializeSpecific(
                        _previewLoader,
                        GetTextureSize( originalSize ),
                        handler.GetImageSize() ),
                    filePath,
                    document.CancellationToken,
                    true );

                // Any step load error ends with null and no further work on the document.
                if (stepError != DocumentErrorsEnum.NoError)
                {
                    return null;
                }

                _layersManager.SetCurrentLayer( document, setStepModel.Result.CurrentLayer.ID );
                var setStepModelResultPreferredCanvasSize = setStepModel.Result.PreferredCanvasSize;
                // The step's preferred canvas size wins unless it is empty, in which case the
                // model size is used.
                var canvasSize =
                    setStepModelResultPreferredCanvasSize.IsEmpty
                        ? handler.GetImageSize()
                        : setStepModelResultPreferredCanvasSize;

                // The crop stored in the step is rescaled from the original size to the chosen
                // canvas size.
                var cropAdjustment = CropHelper.ChangeCropCanvasSize(
                    setStepModel.Result.CropAdjustment,
                    canvasSize,
                    originalSize );

                // Crop and orientation are applied to the image storage before the canvas is
                // resized below.
                UpdateImageSize( document, cropAdjustment, handler.FlipRotateInfo );

                _layersManager.ChangeCanvasSize( document,
                    setStepModelResultPreferredCanvasSize.IsEmpty
                    ? handler.GetImageSize() : setStepModelResultPreferredCanvasSize );

                // Result blocks until the queued operation finishes; exceptions from it arrive
                // wrapped in AggregateException and so reach the logging catch below.
                return GetPreviewWithEffectsAsync( document, handler ).Result;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                Log.Warning( exception );
            }

            return null;
        }

        #endregion Public Methods

        #region Private Static Methods

        /// <summary>
        /// Wraps the handler's render step in a PauseOperation on the main queue; gives null if the
        /// document or its processing manager is null.
        /// </summary>
        private static Task<IPreviewImage> GetPreviewWithEffectsAsync(
            IImageDocument document,
            IPreviewProcessingHandler handler )
        {
            var operation= new PauseOperation<IPreviewImage>(handler.ProcessPreview);

            return document?.ProcessingManager?.EnqueueOperationMainAsync(operation);
        }

        /// <summary>
        /// The crop is stored first; when it is null the image size is reset to the full image
        /// size, then orientation updates the size, and a CropOperation is queued in both cases.
        /// </summary>
        private static void UpdateImageSize(
            IImageDocument document,
            ICropAdjustment cropAdjustment,
            FlipRotateInfo flipRotateInfo )
        {
            document.ImageStorage.CropAdjustment = cropAdjustment;

            if (cropAdjustment == null)
            {
                document.ImageStorage.SetImageSize( document.ImageStorage.ImageInfo.ImageSize );
            }

            document.ImageStorage.UpdateImageSize( flipRotateInfo );

            document.ProcessingManager
                .EnqueueOperationMain( new CropOperation( cropAdjustment ) );
        }

        /// <summary>
        /// Keeps the longer side and sets the other to -1: 4000x3000 gives (4000, -1) and 3000x4000
        /// gives (-1, 4000); a square such as 1000x1000 takes the height branch, giving (-1, 1000).
        /// </summary>
        private static Size GetTextureSize( Size size )
        {
            return size.Width > size.Height
                ? new Size( size.Width, -1 )
                : new Size( -1, size.Height );
        }

        #endregion Private Static Methods
    }
}
