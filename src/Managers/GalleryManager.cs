/*
 * Holds the gallery's selection logic on top of the shared storage, which keeps the selected
 * model, the multi-selected models and the gallery images keyed by Guid. Selection changes are
 * stored, announced on the model, published through the Prism event aggregator and saved to
 * settings. Preview and histogram work is passed to the preview and render managers.
 * GalleryImagesUpdated reconciles the image dictionary, the multi-selection and the current
 * selection after each change. Keyboard navigation methods only raise events, so the choice of the
 * next image is made by their subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Core.Models;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Mediators;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.ContentModels;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Core.Storages;
using Prism.Events;

namespace Sydalin.DAM.Core.Managers
{
    public class GalleryManager
    {
        #region Public properties

        public IDAMImageModel CurrentSelectedModel => _storage.SelectedModel;

        public IRelativeImageModelProvider ImageSelector { get; set; }

        /// <summary>
        /// Set only by SetPreferredItemHeight; UpdateFolderPreviews reads the height from settings
        /// instead of this property.
        /// </summary>
        public PreviewSizeEnum PreferredPreviewSize { get; private set; }

        #endregion

        #region Events

        public event Action ReadyForImagesLoading;
        public event Action NextImageSelected;
        public event Action PreviousImageSelected;
        public event Action UpperImageSelected;
        public event Action LowerImageSelected;
        public event Action FirstInRowImageSelected;
        public event Action LastInRowImageSelected;
        public event Action FirstImageSelected;
        public event Action LastImageSelected;
        public event Action PageUpImageSelected;
        public event Action PageDownImageSelected;
        public event Action AllImagesSelected;
        public event Action AllImagesDeselected;

        #endregion

        #region Private variables

        private readonly IEventAggregator _eventAggregator;
        private readonly IPreviewManager _previewManager;
        private readonly IRenderManager _renderManager;
        private readonly DAMStorage _storage;
        /// <summary>
        /// Resolved once in Init from the global command mediator container; CreateCollection
        /// relies on it.
        /// </summary>
        private NodeCommandManager _nodeCommands;

        #endregion

        #region Constructors

        public GalleryManager(IPreviewManager previewManager,
                              IRenderManager renderManager,
                              DAMStorage storage,
                              IEventAggregator eventAggregator)
        {
            _previewManager = previewManager.OrThrowIfNull(nameof(previewManager));
            _renderManager = renderManager.OrThrowIfNull(nameof(renderManager));
            _eventAggregator = eventAggregator;
            _storage = storage.OrThrowIfNull(nameof(storage));

            Init();
        }

        #endregion

        #region Public methods

        public void RaiseReadyForImagesLoading()
        {
            ReadyForImagesLoading?.Invoke();
        }

        public void ClearImagesPreviewsQueue()
        {
            _previewManager.ClearQueue();
        }

        public void SetPreferredItemHeight(PreferredItemHeightEnum preferredItemHeight)
        {
            PreferredPreviewSize = PreferredItemHeightHelper.ToPreviewSize(preferredItemHeight);
        }

        public void UpdateFolderPreviews(CancellationToken cancellationToken)
        {
            // Every gallery image is queued at the highest sub-priority with the size taken from
            // settings, and each finished preview is handed to that image's SetImagePreview; the
            // one token can cancel the whole batch.
            var size = PreferredItemHeightHelper.ToPreviewSize(SettingsProvider.DAMSettings.SelectedGalleryItemHeight);

            foreach (var imageModel in _storage.GalleryImages.Values)
            {
                var imagePreviewParams = new ImageGetPreviewParameters(imageModel, size, imageModel.SetImagePreview, false);
                _previewManager.EnqueueUpdatePreview(imagePreviewParams, cancellationToken, Common.Infrastructure.Enums.SubPriorityEnum.Highest);
            }
        }

        public IEnumerable<IDAMImageModel> GetMultiselectedImageModels()
        {
            return _storage.MultiselectedModels;
        }

        public void SelectImage(IDAMImageModel selectedModel, IPreviewImage currentPreview = null, bool updateSelection = true)
        {
            // Selecting the model already selected does nothing: no notification, event or
            // settings write.
            if (_storage.SelectedModel != selectedModel)
            {
                _storage.SelectedModel = selectedModel;

                if (updateSelection)
                {
                    // Skipped when updateSelection is false, and when the new selection is null.
                    _storage.SelectedModel?.RaiseImageSelected();
                }

                var parameters = new SelectedImageChangedParameters(selectedModel, currentPreview);
                _eventAggregator.GetEvent<DAMEvents.SelectedImageModelChanged>().Publish(parameters);

                if (_storage.CurrentNode != null)
                {
                    NodeNavigator.SaveSelectedNodeToSettings(_storage.CurrentNode);
                }

                // Clearing the selection stores an empty string as the selected document Guid.
                SettingsProvider.DAMSettings.SelectedDocumentGuid = parameters.SelectedModel?.Guid ?? string.Empty;
            }
        }

        public void GenerateHistogram(IPreviewImage preview)
        {
            if (preview != null && !preview.IsDisposed)
            {
                _renderManager.GenerateHistogram(preview);
            }
        }

        public void AddImageToMultiselectedCollection(IDAMImageModel damModel)
        {
            if (damModel == null)
            {
                return;
            }

            // The model is notified before it is added; null is ignored.
            damModel.RaiseImageMultiSelected();
            _storage.MultiselectedModels.Add(damModel);
        }

        public void AddImagesToMultiselectedCollection(IEnumerable<IDAMImageModel> damModels)
        {
            if (damModels == null)
            {
                return;
            }

            foreach (var image in damModels)
            {
                AddImageToMultiselectedCollection(image);
            }
        }

        public void ClearMultiselectedModels()
        {
            // A snapshot is iterated so the notifications do not run over the collection being
            // cleared; a missing storage or collection yields an empty list and the clear is
            // skipped.
            var multiselectedModels = _storage?.MultiselectedModels?.ToList() ?? new List<IDAMImageModel>();

            foreach (var image in multiselectedModels)
            {
                image?.RaiseImageUnselected();
            }

            _storage?.MultiselectedModels?.Clear();
        }

        public void RemoveImageFormMultiSelected(IDAMImageModel damModel)
        {
            // Unlike adding, removing a null model throws, and removal raises no notification on
            // the model.
            if (damModel == null)
            {
                throw new ArgumentNullException(nameof(damModel));
            }

            _storage.MultiselectedModels.TryRemove(damModel);
        }

        public void CreateCollection()
        {
            // The command is run with null parameters.
            _nodeCommands.CreateCollection.Execute((CreateCollectionParameters)null);
        }

        #endregion

        #region Private methods

        private void Init()
        {
            _nodeCommands = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>().NodeCommands;
        }

        #endregion

        public void GalleryImagesUpdated(ImagesUpdatedArgs imagesUpdatedArgs)
        {
            // Reset empties the dictionary and then adds the given images; Remove drops them by
            // Guid; any other mode adds them, and TryAdd keeps an existing entry with the same
            // Guid.
            if (imagesUpdatedArgs.UpdateMode == ImagesUpdateModeEnum.Reset)
            {
                _storage.GalleryImages.Clear();
            }

            foreach (var image in imagesUpdatedArgs.ChildImages)
            {
                if (imagesUpdatedArgs.UpdateMode == ImagesUpdateModeEnum.Remove)
                {
                    _storage.GalleryImages.TryRemove(image.Guid, out _);
                }
                else
                {
                    _storage.GalleryImages.TryAdd(image.Guid, image);
                }
            }

            // Example with gallery A, B, C, multi-selection B, C and a Remove of C: the gallery
            // becomes A, B and the multi-selection is refilled with B, which is notified again.
            var galleryImages = _storage.GalleryImages.Values.ToList();

            var multiselectedModels = _storage.MultiselectedModels.ToList();

            // The multi-selection is cleared and refilled, with notification, only with images
            // still in the gallery.
            _storage.MultiselectedModels.Clear();

            // Intersect compares model objects, not Guids, and keeps the gallery's order.
            AddImagesToMultiselectedCollection(galleryImages.Intersect(multiselectedModels).ToList());

            var currentImage = CurrentSelectedModel;

            // With an empty gallery or no current image the selection is cleared, which does
            // nothing if it is already null.
            if (galleryImages.HasItems() && currentImage != null)
            {
                if (_storage.GalleryImages.ContainsKey(currentImage.Guid))
                {
                    // The current image is still present by Guid, so it is only told again that it
                    // is selected.
                    currentImage.RaiseImageSelected();
                }
                else
                {
                    if (imagesUpdatedArgs.UpdateMode == ImagesUpdateModeEnum.Remove)
                    {
                        // A removed current image makes way for the next one by raising
                        // NextImageSelected; after other modes the selection is simply cleared.
                        SelectNextImage();
                    }
                    else
                    {
                        SelectImage(null);
                    }
                }
            }
            else
            {
                SelectImage(null);
            }
        }

        #region Keyboard commands

        /// <summary>
        /// Each of these only raises its event; with no subscriber nothing is selected.
        /// </summary>
        public void SelectNextImage() => NextImageSelected?.Invoke();
        public void SelectPreviousImage() => PreviousImageSelected?.Invoke();
        public void SelectUpperImage() => UpperImageSelected?.Invoke();
        public void SelectLowerImage() => LowerImageSelected?.Invoke();
        public void SelectFirstInRowImage() => FirstInRowImageSelected?.Invoke();
        public void SelectLastInRowImage() => LastInRowImageSelected?.Invoke();
        public void SelectFirstImage() => FirstImageSelected?.Invoke();
        public void SelectLastImage() => LastImageSelected?.Invoke();
        public void SelectPageUpImage() => PageUpImageSelected?.Invoke();
        public void SelectPageDownImage() => PageDownImageSelected?.Invoke();
        public void SelectAllImages() => AllImagesSelected?.Invoke();
        public void DeselectAllImages() => AllImagesDeselected?.Invoke();

        #endregion
    }
}
