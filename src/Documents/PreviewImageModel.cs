/*
 * Keeps the Edit view's render preview in step with the selected image. A Prism
 * SelectedImageModelChanged event stores the new model. When Edit is current, LoadModel sizes the
 * renderer, and the preview comes from the event or from the memory cache, then the disk cache.
 * PreviewPredictionService later calls back with more previews, and one replaces the shown preview
 * only for the same image at an equal or larger size or with a new state hash. UpdatePreview loads
 * the model if needed, passes the converted image to the renderer and switches to Edit.
 */
namespace Sydalin.DAM.Core.Documents
{
    using System.Threading.Tasks;

    using Common.Core.Interfaces;
    using Common.Core.Models;
    using Common.ImageProcessing.Primitives;
    using Common.Infrastructure.Enums;
    using Common.Infrastructure.Events.EventArgs;
    using Common.Infrastructure.Images;
    using Common.Infrastructure.Logics;
    using Common.Native.Models;

    using Sydalin.DAM.Core.Containers;
    using Sydalin.DAM.Core.Converters;
    using Sydalin.DAM.Core.DataModels;
    using Sydalin.DAM.Core.Enums;
    using Sydalin.DAM.Core.Interfaces;
    using Sydalin.DAM.Core.Models;
    using Sydalin.DAM.Core.Services;

    using Prism.Events;

    using global::Common.Infrastructure.Common.Extensions;

    public class PreviewImageModel
    {
        private readonly IRenderManager _renderManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPreviewManager _previewManager;
        private readonly PreviewPredictionService _previewPredictionService;

        /// <summary>
        /// Guid of the image whose preview was last requested, used to skip repeat requests.
        /// </summary>
        private string _previewRequestedGuid;

        /// <summary>
        /// Set by LoadModel and cleared on every selection change, so the renderer is initialised
        /// once per selection.
        /// </summary>
        private bool _isLoadModel;

        /// <summary>
        /// Last preview accepted from the prediction callback; its size and state hash decide
        /// whether a later one replaces it.
        /// </summary>
        private IImagePreviewDataModel _currentArgs;

        public IDAMImageModel SelectedModel { get; private set; }

        public PreviewImageModel(DAMContainer container)
        {
            _previewManager = container.PreviewManager;
            _renderManager = container.RenderManager;
            _previewPredictionService = container?.PreviewPredictionService;
            SelectedModel = container?.Storage?.SelectedModel;

            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _eventAggregator.GetEvent<DAMEvents.SelectedImageModelChanged>().Subscribe(OnSelectedImageModelChanged);
        }

        public async Task RequestPreviewAsync()
        {
            if (SelectedModel != null)
            {
                // Requests again if the image or its state hash changed, and always when Edit is
                // not current; the same guid and hash inside Edit does nothing.
                if (SelectedModel.Guid != _previewRequestedGuid || SelectedModel.CurrentState?.Hash != _currentArgs?.StateHash ||
                    !NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Edit))
                {
                    var model = SelectedModel;
                    // The disk cache is read only when the memory cache returns null.
                    var preview = await _previewManager.GetEqualOrLesserPreviewFromMemoryCacheAsync(
                                      model,
                                      PreviewSizeEnum.Large) ??
                                  await _previewManager.GetEqualOrLesserPreviewFromDiskCacheAsync(
                                      model,
                                      PreviewSizeEnum.Large);

                    // The selection may have changed while the caches were read.
                    if (model != SelectedModel)
                    {
                        return;
                    }

                    // A null cache result still reaches UpdatePreview as an empty preview. Further
                    // previews arrive at OnSingleImagePreviewUpdated, and the guid is recorded
                    // last.
                    UpdatePreview(preview?.Preview);
                    _previewPredictionService.GetPreviewsWithPrediction(SelectedModel, preview, OnSingleImagePreviewUpdated);
                    _previewRequestedGuid = SelectedModel.Guid;
                }
            }
        }

        private void LoadModel()
        {
            var image = SelectedModel;

            if (image == null)
            {
                return;
            }

            // A parsable crop sets the render size, otherwise the full image does; a 6000x4000
            // image cropped to 3000x2000 renders at 3000x2000.
            var cropInfo = image?.CurrentState?.CropInfo;
            IntSize size;

            if (CropHelper.TryParse(cropInfo, out var cropAdjustment))
            {
                size = new IntSize(cropAdjustment.CropSize.Width, cropAdjustment.CropSize.Height);
            }
            else
            {
                size = new IntSize(image.Width, image.Height);
            }

            // Loading is marked for the database image guid before the renderer is initialised at
            // that size.
            _renderManager.SetStartLoadingImage(image?.DBImage.Guid);
            _renderManager.InitRender(size);

            _isLoadModel = true;
        }

        /// <summary>
        /// Selected Image Changed analyze
        /// </summary>
        public async void OnSelectedImageModelChanged(SelectedImageChangedParameters imageChangedParameters)
        {
            // Cleared first, so the next UpdatePreview reloads the model for the new selection.
            _isLoadModel = false;
            SelectedModel = imageChangedParameters?.SelectedModel;
            // Outside Edit only the selection is stored and no render work is done.
            if (SelectedModel != null && NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Edit))
            {
                LoadModel();
                // A preview supplied with the event is shown directly, with no cache lookup or
                // prediction request.
                if (imageChangedParameters?.CurrentPreview != null)
                {
                    UpdatePreview(imageChangedParameters.CurrentPreview);
                }
                else
                {
                    await RequestPreviewAsync();
                }
            }
        }

        private void OnSingleImagePreviewUpdated(IImagePreviewDataModel args)
        {
            if (args.Preview == null)
            {
                return;
            }

            // Callbacks for an image that is no longer selected are dropped.
            if (SelectedModel?.Guid == args.ImageGuid)
            {
                // Accepts the first result, any result at least as large as the current one, or
                // one with a different state hash; a smaller size with the same hash is rejected.
                if (_currentArgs == null ||
                    (_currentArgs?.PreviewSize <= args.PreviewSize || _currentArgs?.StateHash != args.StateHash))
                {
                    _currentArgs = args;
                    UpdatePreview(args?.Preview);
                }
            }
        }

        private void UpdatePreview(IPreviewImage previewImage)
        {
            if (!_isLoadModel)
            {
                LoadModel();
            }
            if (previewImage != null)
            {
                // Uses the monitor color profile, or the default one. A preview that converts to
                // null sends nothing to the renderer.
                var imageInfo = ImageConverters.GetCommonImageInfo(
                    previewImage,
                    MonitorInfo.ColorProfile ?? MonitorInfo.DefaultColorProfile);
                if (imageInfo != null)
                {
                    var args = new RenderImageArgs(SelectedModel.Guid, imageInfo);
                    _renderManager.SetPreview(args);
                }
            }
            else
            {
                // With no preview, the renderer still receives args that carry only the image
                // guid.
                var args = new RenderImageArgs(SelectedModel.Guid);
                _renderManager.SetPreview(args);
            }

            RaiseNavigateToEdit();
        }

        private void RaiseNavigateToEdit()
        {
            if (!NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Edit))
            {
                // Navigation is started but not awaited, so UpdatePreview returns before the
                // module switch completes.
                NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.Edit).DontAwait();
            }
        }
    }
}
