/*
 * Creates and applies image adjustment states (reset, rotate, flip, copy/paste, sync) for the
 * images selected in the asset view. Each public entry point builds StateUpdateArgs or picks
 * target images, then sends them down one of two paths. The image that is open in the editor is
 * taken out of the target list by ApplyStateToOpenedImage and loaded into the document history
 * through ApplyStateToImageAsync. The remaining images are batched in AddStatesToImagesAsync as
 * one undoable operation, with previews queued and states persisted. A copied state stays in
 * _stateUpdateModel between a copy and later pastes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Core.DataModels.LayersEffects;
using Common.Core.Enums.History;
using Common.Core.Enums.Layers;
using Common.Core.Extensions;
using Common.Core.Helpers.History;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Layers;
using Common.Core.Models.History;
using Common.Core.Models.Layers;
using Common.Core.Models.State;
using Common.Core.Operations;
using Common.Core.Operations.InverseOperations.History;
using Common.Core.Operations.Revertible.Layers;
using Common.Core.Operations.Revertible.PartialRendering;
using Common.Core.Services;
using Common.Core.Storages;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Common.Models;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums.FlipRotate;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.View;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Utility;
using Common.Localizer.Helpers;
using Common.Settings.Trace;
using Common.Web.Helpers;
using DBCoreWinWrapper;
using Sydalin.Core.Documents;
using Sydalin.Core.Storages;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers.History;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Factories;
using Sydalin.DAM.Core.Operations.Revertible;
using Sydalin.DAM.Core.Storages;
using Prism.Events;

namespace Sydalin.DAM.Core.Managers
{
    public class AdjustmentManager : IAdjustmentManager
    {
        #region Private fields

        private readonly IHistoryStateLoader _historyStateLoader;
        private readonly IDBManager _dbManager;
        private readonly IPreviewManager _previewManager;
        private readonly DAMStorage _storage;
        private readonly SydalinStorage _sydalinStorage;
        private readonly IRenderManager _renderManager;
        private readonly ILayersManager _layersManager;
        private readonly IUIController _uiController;
        private readonly IEventAggregator _eventAggregator;
        private readonly IOperationManager _operationManager;
        private readonly IImageLoader _imageLoader;
        private readonly IBrushService _brushService;
        private readonly IDebugSettingsProvider _debugSettingsProvider;
        /// <summary>
        /// Holds the state copied by CopyAdjustmentFromSelectedImage for later pastes. It is
        /// replaced on each copy, stays null until the first one, and CanPasteAdjustment reports
        /// whether it is set.
        /// </summary>
        private IStateUpdateModel _stateUpdateModel;
        private readonly IStateUpdateModelFactory _stateUpdateModelFactory;

        #endregion

        /// <summary>
        /// Raised at the end of ApplyStateToImageAsync, after a new state has been loaded into the
        /// open document's history. It is not raised when that method gets a null state.
        /// </summary>
        public event Action CurrentImageStateUpdated;

        public AdjustmentManager(IDBManager dbManager, IPreviewManager previewManager, DAMStorage storage, 
            SydalinStorage sydalinStorage, IRenderManager renderManager, ILayersManager layersManager, IUIController uiController, IOperationManager operationManager, 
            IImageLoader imageLoader, IHistoryStateLoader historyStateLoader, IBrushService brushService, IEventAggregator eventAggregator, 
            IDebugSettingsProvider debugSettingsProvider, IStateUpdateModelFactory stateUpdateModelFactory)
        {
            // Every dependency except stateUpdateModelFactory goes through OrThrowIfNull, so a
            // null one fails here at construction rather than at first use.
            _historyStateLoader = historyStateLoader.OrThrowIfNull(nameof(historyStateLoader));
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _previewManager = previewManager.OrThrowIfNull(nameof(previewManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _sydalinStorage = sydalinStorage.OrThrowIfNull(nameof(sydalinStorage));
            _renderManager = renderManager.OrThrowIfNull(nameof(renderManager));
            _layersManager = layersManager.OrThrowIfNull(nameof(layersManager));
            _brushService = brushService.OrThrowIfNull(nameof(brushService));
            _uiController = uiController.OrThrowIfNull(nameof(uiController));
            _operationManager = operationManager.OrThrowIfNull(nameof(operationManager));
            _imageLoader = imageLoader.OrThrowIfNull(nameof(imageLoader));
            _debugSettingsProvider = debugSettingsProvider.OrThrowIfNull(nameof(debugSettingsProvider));
            _eventAggregator = eventAggregator.OrThrowIfNull(nameof(eventAggregator));
            _stateUpdateModelFactory = stateUpdateModelFactory;
        }

        #region Public methods

        /// <summary>
        /// Reloads the current state of the image open in the editor when it is one of the given
        /// images.
        /// </summary>
        public Task CurrentImageUpdateAsync(IList<IDAMImageModel> images)
        {
            // Reapplies the open image's own current state. ToList copies the list, so the removal
            // done in ApplyStateToOpenedImage leaves the caller's list unchanged. Images not open
            // in the editor are not touched.
            return ApplyStateToOpenedImage(images.ToList(), image => Task.FromResult(image.CurrentState), CancellationToken.None);
        }

        public void CopyAdjustmentFromSelectedImage()
        {
            var image = _storage.SelectedModel;
            if (image == null)
                throw new ArgumentNullException("image");

            // The copied model is built with image layers, crop and flip/rotate removal flags set,
            // and it is kept for every later paste until the next copy.
            var updateStateArgs = new StateUpdateArgs { RemoveImageLayers = true, RemoveCrop = true, RemoveFlipRotate = true };
            _stateUpdateModel = CreateStateUpdateModel(image, updateStateArgs);

            // Published through the static EventContainer's aggregator, not the injected
            // _eventAggregator.
            var eventAggregator = EventContainer.EventInstance.EventAggregator;
            eventAggregator.GetEvent<DAMEvents.AdjustmentCopiedStateChanged>().Publish();
        }

        public Task ResetAdjustmentAsync(CancellationToken cancellationToken)
        {
            // Filters with the static CanResetAdjustment, so images with no current state or an
            // original one are dropped. If nothing remains, no progress overlay is shown.
            var multiSelectedModels = _storage.MultiselectedModels.Where(CanResetAdjustment).ToList();

            if(!multiSelectedModels.Any())
                return Task.CompletedTask;

            var stepName = TranslatorExtension.Translate("Revert to Original");
            return ResetAdjustmentAsync(multiSelectedModels, stepName, cancellationToken);
        }

        public async Task ResetAdjustmentForSelectedImageAsync()
        {
            var stepName = TranslatorExtension.Translate("Reset Adjustments");
            var selectedImage = _storage.SelectedModel;
            // Runs only while a document is open and the selected image has a non-original current
            // state. Otherwise the call completes without doing anything.
            if (_sydalinStorage.CurrentImageDocument != null && CanResetAdjustment(selectedImage))
            {
                await ResetAdjustmentAsync(selectedImage, stepName, CancellationToken.None);
            }
        }

        public Task ChangeStateRotationAsync(RotateDirection direction)
        {
            var multiSelectedModels = _storage.MultiselectedModels.ToList();
            return ChangeStateRotationAsync(multiSelectedModels, direction);
        }

        public Task ChangeStateRotationAsync(IList<IDAMImageModel> images, RotateDirection direction)
        {
            // EditAdjustmentsAsync first seeds original states for images never edited, so the
            // rotation lands on top of an original step.
            var updateStateArgs = new StateUpdateArgs
            {
                OriginalStateChanged = true,
                NewStateName = TranslatorExtension.Translate("Change orientation"),
                ChangeRotateDirection = true,
                RotateDirection = direction
            };

            return EditAdjustmentsAsync(images, updateStateArgs, CancellationToken.None);
        }

        public Task ChangeStateFlipAsync(FlipDirection direction)
        {
            var multiSelectedModels = _storage.MultiselectedModels.ToList();
            return ChangeStateFlip(multiSelectedModels, direction);
        }

        public Task ChangeStateFlip(IList<IDAMImageModel> images, FlipDirection direction)
        {
            var updateStateArgs = new StateUpdateArgs
            {
                OriginalStateChanged = true,
                NewStateName = TranslatorExtension.Translate("Change orientation"),
                ChangeFlipDirection = true,
                FlipDirection = direction
            };

            return EditAdjustmentsAsync(images, updateStateArgs, CancellationToken.None);
        }

        public Task PasteAdjustmentAsync(CancellationToken cancellationToken)
        {
            // Leaves out the image the state was copied from, so it is not pasted onto itself.
            var multiSelectedImages = _storage.MultiselectedModels.Where(x => !x.Equals(_stateUpdateModel.CopiedImage)).ToList();
            return SyncAdjustmentsAsync(multiSelectedImages, _stateUpdateModel, cancellationToken, false);
        }

        public Task PasteAdjustmentAsync(IList<IDAMImageModel> images, CancellationToken cancellationToken)
        {
            return SyncAdjustmentsAsync(images, _stateUpdateModel, cancellationToken, false);
        }

        public Task SyncAdjustmentsAsync(CancellationToken cancellationToken)
        {
            var selectedImage = _storage.SelectedModel;
            var updateStateArgs = new StateUpdateArgs { RemoveImageLayers = true, RemoveCrop = true, RemoveFlipRotate = true };
            // Unlike a paste, sync copies from the selected image at call time and does not touch
            // _stateUpdateModel.
            var copiedState = CreateStateUpdateModel(selectedImage, updateStateArgs);

            var multiSelectedImages = _storage.MultiselectedModels.Where(x => !x.Equals(copiedState.CopiedImage)).ToList();
            return SyncAdjustmentsAsync(multiSelectedImages, copiedState, cancellationToken);
        }

        public bool CanResetAdjustment()
        {
            bool result = false;
            // ToHashSet removes duplicate selections. Each image's states are read with .Result,
            // so this blocks the caller until every lookup finishes. The result is true if any
            // stored state of any selected image is not original.
            var multiSelectedImages = _storage.MultiselectedModels.ToHashSet();
            if (multiSelectedImages.Any())
            {
                var states = multiSelectedImages.SelectMany(x => x.GetImageStatesAsync().Result).ToList();
                result = states.Any(x => !x.IsOriginal);
            }

            return result;
        }

        public bool CanSyncAdjustment()
        {
            bool result = false;
            var multiSelectedImages = _storage.MultiselectedModels.ToHashSet();

            // Sync needs a source and at least one target, so it requires two or more distinct
            // selected images. One image gives false.
            if (multiSelectedImages.Count > 1)
            {
                var states = multiSelectedImages.SelectMany(x => x.GetImageStatesAsync().Result).ToList();
                result = states.Any(x => !x.IsOriginal);
            }

            return result;
        }

        public bool CanPasteAdjustment()
        {
            return _stateUpdateModel != null;
        }

        #endregion

        #region Private methods

        private async Task ResetAdjustmentAsync(IDAMImageModel model, string stepName, CancellationToken token)
        {
            // Reports a count of 1 for a single-image reset.
            Analytics.SendAsync(AnalyticsEventsEnum.ResetImage, 1).DontAwait();
            var updateStateArgs = new StateUpdateArgs {  NewStateName = stepName };
            var stateUpdateModel = CreateStateUpdateModel(model, updateStateArgs);

            // Null when no document or default step exists; the reset then adds no state at all.
            var defaultState = CreateDefaultState();
            if (defaultState != null)
            {

                // Combines the image's current state with the parsed default step to build the new
                // state, which is loaded straight into the open document.
                var dbImageStateWrapper = await stateUpdateModel.MakeOriginalWithCropAsync(model.CurrentState, defaultState);
                await ApplyStateToImageAsync(dbImageStateWrapper, model, token).ConfigureAwait(false);
            }
        }

        private Task ResetAdjustmentAsync(IList<IDAMImageModel> images, string stepName, CancellationToken token)
        {
            var progressInfo = new BlockingProgressInfo(TranslatorExtension.Translate("Processing..."));
            _eventAggregator.GetEvent<ShowProgress>().Publish(progressInfo);

            // The batch runs off the calling thread. The blocking progress shown above is hidden
            // once the batch task completes, whatever its outcome.
            var task = Task.Run(async () =>
            {
                // Counted before ApplyStateToOpenedImage removes the open image from the list.
                int imagesCount = images.Count + 1;
                Analytics.SendAsync(AnalyticsEventsEnum.ResetImage, imagesCount).DontAwait();

                var statefullModels = new Dictionary<IDAMImageModel, IDBImageStateWrapper>();
                // The open image gets its original state here and is removed from images, so the
                // loop below does not give it a second one.
                await ApplyStateToOpenedImage(images,
                    model => CreateOriginalStateAsync(stepName), token).ConfigureAwait(false);

                // Each remaining image gets its own freshly created original state with the step
                // name, gathered into statefullModels for a single batched operation.
                async Task SetStateForImage(IDAMImageModel model)
                {
                    var dbImageStateWrapper = await CreateOriginalStateAsync(stepName).ConfigureAwait(false);
                    statefullModels.Add(model, dbImageStateWrapper);
                }

                foreach (var model in images)
                {
                    await SetStateForImage(model).ConfigureAwait(false);
                }

                await AddStatesToImagesAsync(statefullModels, token).ConfigureAwait(false);
            }, token);
            task.ContinueWith(_ => _eventAggregator.GetEvent<HideProgress>().Publish(), TaskScheduler.Default);
            return task;
        }

        private async Task ApplyStateToOpenedImage(IList<IDAMImageModel> images, Func<IDAMImageModel, Task<IDBImageStateWrapper>> getStateAction, CancellationToken cancellationToken)
        {
            if (_sydalinStorage.CurrentImageDocument != null)
            {
                // Matches by reference against the selected model and then by Guid against the
                // open document. At most one image, the first match, is handled here.
                var image = images.FirstOrDefault(x => x == _storage.SelectedModel);

                if (image != null && _sydalinStorage.CurrentImageDocument.Guid == image.Guid)
                {
                    // Removing the image from the list passed in is what keeps callers' later
                    // loops from processing the open image twice. This step must therefore run
                    // before those loops.
                    images.Remove(image);

                    var dbImageStateWrapper = await getStateAction(image).ConfigureAwait(false);

                    await ApplyStateToImageAsync(dbImageStateWrapper, image, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        private Task SyncAdjustmentsAsync(IList<IDAMImageModel> images, IStateUpdateModel copiedState, CancellationToken cancellationToken, bool isSync = true)
        {
            var progressInfo = new BlockingProgressInfo(TranslatorExtension.Translate("Processing..."));
            _eventAggregator.GetEvent<ShowProgress>().Publish(progressInfo);

            var task = Task.Run(async () =>
            {
                // Counted before the open image is removed from the list.
                int imagesCount = images.Count + 1;
                // isSync picks the analytics event; public sync passes true, both paste entry
                // points pass false.
                Analytics.SendAsync(isSync ? AnalyticsEventsEnum.Sync : AnalyticsEventsEnum.Paste, imagesCount).DontAwait();

                // When the source image has edits, targets that were never edited first get an
                // original state in the database, so the pasted state has an original step beneath
                // it.
                if (!StateUpdateModel.IsStateOriginal(copiedState.CopiedImage.CurrentState))
                {
                    await CreateOriginalStatesInDBAsync(images);
                }

                await PasteAdjustmentAsync(images, copiedState, cancellationToken);
            }, cancellationToken);
            // As with the reset batch, HideProgress follows completion, failure or cancellation on
            // the default scheduler.
            task.ContinueWith(_ => _eventAggregator.GetEvent<HideProgress>().Publish(), TaskScheduler.Default);
            return task;
        }

        private async Task EditAdjustmentsAsync(IList<IDAMImageModel> images, StateUpdateArgs args, CancellationToken cancellationToken)
        {
            // A null list throws and an empty list returns before any database work.
            if(images == null)
                throw new ArgumentNullException(nameof(images));

            if(!images.Any())
                return;

            await CreateOriginalStatesInDBAsync(images).ConfigureAwait(false);
            await ApplyStateToOpenedImage(images,
                model => CreateStateUpdateModel(model, args).GetEditedStateAsync(), cancellationToken).ConfigureAwait(false);

            var imagesStates = new Dictionary<IDAMImageModel, IDBImageStateWrapper>();
            foreach (var image in images)
            {
                // A separate state update model is built for each image, because the edited state
                // is derived from that image.
                var stateUpdateModel = CreateStateUpdateModel(image, args);
                imagesStates.Add(image, await stateUpdateModel.GetEditedStateAsync().ConfigureAwait(false));
            }

            await AddStatesToImagesAsync(imagesStates, cancellationToken).ConfigureAwait(false);
        }

        private async Task PasteAdjustmentAsync(IList<IDAMImageModel> images, IStateUpdateModel stateUpdateModel, CancellationToken cancellationToken)
        {
            if(images == null)
                throw new ArgumentNullException(nameof(images));
            if(stateUpdateModel == null)
                return;

            // A copy from an unedited image with OriginalStateChanged unset only reaches targets
            // that already have edits. Example: targets A (edited) and B (original) leave only A.
            // ToList makes a new list, so the removal below affects only that copy.
            if (StateUpdateModel.IsStateOriginal(stateUpdateModel.CopiedImage.CurrentState) && !stateUpdateModel.OriginalStateChanged)
                images = images.Where(x => !x.IsOriginalState).ToList();

            await ApplyStateToOpenedImage(images,
                model => stateUpdateModel.CheckCanUpdatedStateAsync(model.CurrentState), cancellationToken).ConfigureAwait(false);

            // Checked after the open image is removed; if it was the only target, no batch
            // operation is created.
            if (!images.Any())
                return;

            var statefullModels = new Dictionary<IDAMImageModel, IDBImageStateWrapper>();
            foreach (var image in images)
            {
                var dbImageStateWrapper = await stateUpdateModel.CheckCanUpdatedStateAsync(image.CurrentState).ConfigureAwait(false);

                statefullModels.Add(image, dbImageStateWrapper);
            }
            await AddStatesToImagesAsync(statefullModels, cancellationToken).ConfigureAwait(false);
        }

        private async Task CreateOriginalStatesInDBAsync(IEnumerable<IDAMImageModel> multiSelectedModels)
        {
            foreach (var image in multiSelectedModels)
            {
                // Images already edited keep their history and get no new original state.
                if (image.GetImageWasEdited()) 
                    continue;

                await CreateOriginalStateInDBAsync(image).ConfigureAwait(false);
            }
        }

        public async Task CreateOriginalStateInDBAsync(IDAMImageModel image)
        {
            var imageDocument = _sydalinStorage.CurrentImageDocument;
            // For the image open in the editor, the original step is added through the document's
            // history service. Any other image gets a new original state stored in the database
            // and added to its model.
            if (image == _storage.SelectedModel && imageDocument != null)
            {
                await imageDocument.HistoryService.AddOriginalStepAsync().ConfigureAwait(false);
            }
            else
            {
                var dbImageStateWrapper = await CreateOriginalStateAsync().ConfigureAwait(false);
                // The new wrapper is passed to SetImageStates as a one-item list before the model
                // itself receives the state.
                _dbManager.SetImageStates(image, new List<IDBImageStateWrapper>{dbImageStateWrapper});

                var args = new ImageStateArgs(dbImageStateWrapper, false, true, true);
                await image.AddStateAsync(args).ConfigureAwait(false);
            }
        }

        private Task<IDBImageStateWrapper> CreateOriginalStateAsync()
        {
            return CreateOriginalStateAsync(HistoryService.FirstStepName);
        }

        private Task<IDBImageStateWrapper> CreateOriginalStateAsync(string stepName)
        {
            // Each state gets a new GUID string as its identifier, so repeated calls never share
            // one. Other values passed are fixed for every original state.
            return _dbManager.CreateImageStateAsync(Guid.NewGuid().ToString(), stepName,
                null, null, true, null, 1L);
        }

        private async Task ApplyStateToImageAsync(IDBImageStateWrapper newState, IDAMImageModel imageModel, CancellationToken cancellationToken)
        {
            // A null state does nothing, including not raising CurrentImageStateUpdated.
            if(newState == null)
                return;

            await imageModel.AddStateAsync(new ImageStateArgs(newState, true, true, false)).ConfigureAwait(false);

            var imageDocument = _sydalinStorage.CurrentImageDocument;
            // A new history loader and deserializer are built on every call, from the injected
            // services.
            var stateLoader = new GetHistoryStepsModel(_dbManager, _renderManager, _layersManager, _brushService, _uiController, _debugSettingsProvider);
            var deserialize = new SydalinDeserializeSpecific(_imageLoader);
            // Loads the new state into the open document's history. The model gets the state
            // first, so the history reflects what the model now holds.
            await stateLoader.AddStateToHistoryAsync(imageDocument, deserialize, newState, imageModel, cancellationToken, _historyStateLoader)
                .ConfigureAwait(false);
            CurrentImageStateUpdated?.Invoke();
        }

        private async Task AddStatesToImagesAsync(Dictionary<IDAMImageModel, IDBImageStateWrapper> imagesStates, CancellationToken cancellationToken)
        {
            // The DTO collects each changed image's previous state, and the group model collects
            // those images; together they form one undoable operation for the whole batch.
            var dbImagesStates = new DBImagesStatesDTO(cancellationToken);
            var imagesStatefulGroup = new DAMImageStatefullGroupModel(_dbManager, cancellationToken);
            foreach (var imagesState in imagesStates)
            {
                var state = imagesState.Value;
                var image = imagesState.Key;
                var args = new ImageStateArgs(state, false, false, false);
                // Images that refuse the state are skipped: no previous state is recorded and no
                // preview is queued for them.
                if (await image.CanAddState(args).ConfigureAwait(false))
                {
                    // The previous state must be read before AddStateAsync changes CurrentState.
                    // If the image has no current state, the first stored state stands in, and if
                    // that is also absent, null is recorded.
                    var previousState = image.CurrentState ?? (await _dbManager.GetImageStatesAsync(image).ConfigureAwait(false)).FirstOrDefault();
                    dbImagesStates.AddState(image.Guid, previousState);
                    imagesStatefulGroup.AddImage(image);

                    await image.AddStateAsync(args).ConfigureAwait(false);

                    var size = _previewManager.GetNeededPreviewSize();
                    var parameters = new ImageGetPreviewParameters(image, size, image.SetImagePreview, false);
                    // Previews are queued at the size the preview manager currently needs, using
                    // the same cancellation token as the batch.
                    _previewManager.EnqueueUpdatePreview(parameters, cancellationToken);
                }
            }

            var memento = new Memento<DBImagesStatesDTO>(dbImagesStates);
            // One group operation wraps the memento of previous states, so undo restores the whole
            // batch at once.
            var operation = _operationManager.CreateOperation<ChangeDAMImageStateGroupOperation<DBImagesStatesDTO, PreviewManager>,
                DBImagesStatesDTO, IImageModelToDocumentBridge>(imagesStatefulGroup, memento);
            _operationManager.Add(operation, memento);

            // All keys are passed on, including images skipped by CanAddState.
            var images = imagesStates.Select(p => p.Key).ToArray();
            await _dbManager.SetImagesStatesWithCurrentAsync(images).ConfigureAwait(false);
        }

        private static bool CanResetAdjustment(IDAMImageModel image)
        {
            if (image == null)
                return false;

            // Images with no current state or an original one are not resettable. Otherwise at
            // least one stored state must exist, read synchronously with .Result.
            if (image.CurrentState == null || image.CurrentState.IsOriginal)
                return false;

            var imageStates = image.GetImageStatesAsync().Result;
            return imageStates.Any();
        }

        private IStateUpdateModel CreateStateUpdateModel(IDAMImageModel image, StateUpdateArgs updateStateArgs)
        {
            // All state update models come from the injected factory.
            return _stateUpdateModelFactory.CreateStateUpdateModel(image, updateStateArgs);
        }

        private ParsedDocumentState CreateDefaultState()
        {
            // Each null-conditional step lets a missing document, history service or default step
            // produce null instead of throwing.
            var defaultSydalinStep = _sydalinStorage?.CurrentImageDocument?.HistoryService?.DefaultStep;
            return defaultSydalinStep==null ? null : HistoryLayersParser.Deserialize(defaultSydalinStep);
        }

        #endregion
    }
}
