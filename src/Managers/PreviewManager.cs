/*
 * Fronts preview images: reads and cache checks go straight to the preview getter, while updates
 * are queued on the task manager at top priority. Queued operations are keyed by image GUID, the
 * pixel size from PreviewContext and the content hash, so one key names one request and its
 * sub-priority can be changed in place. PreviewContext is injected after construction, so the
 * keyed methods need it set first. Cancellation is swallowed: async reads return null and updates
 * simply stop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Core;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Managers;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Settings;
using MiplWrapper;
using Unity;

namespace Sydalin.DAM.Core.Managers
{
    public class PreviewManager : IPreviewManager
    {
        /// <summary>
        /// This is the priority for every update queued by EnqueueUpdatePreview.
        /// </summary>
        private const PriorityEnum PriorityGeneratePreview = PriorityEnum.Top;        
        private readonly ITaskManager _taskManager;
        private readonly IPreviewGetter _previewGetter;
        private readonly INavigationManager _navigationManager;

        [Dependency]
        public PreviewContext PreviewContext { get; set; }

        [InjectionConstructor]
        public PreviewManager(ITaskManager taskManager,
            IPreviewGetter previewGetter,
            INavigationManager navigationManager)
        {
            _taskManager = taskManager.OrThrowIfNull(nameof(taskManager));
            _previewGetter = previewGetter.OrThrowIfNull(nameof(previewGetter));
            _navigationManager = navigationManager;
            // The preview getter's disk cache is cleared once, at construction.
            Init();
        }

        public PreviewSizeEnum GetNeededPreviewSize()
        {
            // Inside the DAM view the preview follows the chosen gallery item height. In any other
            // module the small size is used.
            if (_navigationManager.IsCurrentModule(NavigationToViewEnum.ViewInDAM))
                return SettingsProvider.DAMSettings.SelectedGalleryItemHeight.ToPreviewSize();

            return PreviewSizeEnum.Small;
        }

        public void ClearQueue()
        {
        }

        public async Task<IImagePreviewDataModel> GetPreviewAsync(IDAMImageModel model, PreviewSizeEnum previewSize, CancellationToken cancellationToken, bool isForceUpdate = false)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            try
            {
                var parameters = new ImageGetPreviewParameters(model, previewSize);
                IPreviewImage image = await _previewGetter.GetPreviewAsync(parameters, cancellationToken);
                if (image != null)
                {
                    // The hash ties the result to the image state it came from. A null
                    // CurrentState gives a null hash.
                    return new ImagePreviewDataModel(model.Guid, image, previewSize, model.CurrentState?.Hash, isForceUpdate);
                }
            }
            catch (OperationCanceledException)
            {
            }
            // This is reached when the getter returns no image or the request was cancelled.
            return null;
        }

        private string GetPreviewLoadOperationKey(IDAMImageModel model, PreviewSizeEnum size)
        {
            // The key layout matches the one UpdateGetPreviewSubPriority builds, so both address
            // the same queued operation.
            return PreviewNameGenerator.GetCachePreviewId(model.Guid, PreviewContext.GetPreviewSize(size), model.CurrentState?.Hash);
        }

        public void EnqueueUpdatePreview(ImageGetPreviewParameters parameters, CancellationToken cancellationToken, SubPriorityEnum subPriority = SubPriorityEnum.Middle)
        {
            // All three values are checked now because the queued lambda runs later, where a null
            // would fail far from the caller.
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters));

            if (parameters.Model == null)
                throw new ArgumentNullException(nameof(ImageGetPreviewParameters.Model));

            if (parameters.PreviewAction == null)
                throw new ArgumentNullException(nameof(ImageGetPreviewParameters.PreviewAction));

            _taskManager.Schedule(
                GetPreviewLoadOperationKey(parameters.Model, parameters.PreviewSize),
                () => UpdatePreview(parameters, cancellationToken),
                PriorityGeneratePreview, subPriority);
        }

        public void UpdatePreview(ImageGetPreviewParameters parameters, CancellationToken cancellationToken)
        {
            try
            {
                // A cancelled token ends the update without an exception reaching the scheduler.
                _previewGetter.UpdatePreview(parameters, cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public void UpdateGetPreviewSubPriority(
            IDAMImageModel model,
            PreviewSizeEnum size,
            PriorityEnum priority,
            SubPriorityEnum newSubPriority,
            CancellationToken cancellationToken)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            var key = PreviewNameGenerator.GetCachePreviewId(model.Guid, PreviewContext.GetPreviewSize(size), model.CurrentState?.Hash);
            // The method first tries to re-rank an already queued operation. If nothing is queued
            // under the key, a new update is scheduled with the model's SetImagePreview as its
            // callback and the given priority.
            var success = _taskManager.ChangeOperationSubPriority(key, newSubPriority);
            if (!success)
            {
                var parameters = new ImageGetPreviewParameters(model, size, model.SetImagePreview);
                _taskManager.Schedule(key, () => UpdatePreview(parameters, cancellationToken), priority, newSubPriority);
            }
        }

        public IMiplImage GetMiplImagePreview(IDAMImageModel model, PreviewSizeEnum previewSize,
            CancellationToken cancellationToken)
        {
            return  _previewGetter.GetMiplImagePreview(model, previewSize, cancellationToken);
        }

        public Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromMemoryCacheAsync(
            IDAMImageModel model,
            PreviewSizeEnum previewSize)
        {
            return _previewGetter.GetEqualOrLesserPreviewFromMemoryCacheAsync(model, previewSize);
        }

        public Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromDiskCacheAsync(
            IDAMImageModel model,
            PreviewSizeEnum previewSize)
        {
            return _previewGetter.GetEqualOrLesserPreviewFromDiskCacheAsync(model, previewSize);
        }

        public bool IsPreviewInMemoryCache(IDAMImageModel model, PreviewSizeEnum previewSize)
        {
            return _previewGetter.IsPreviewInMemoryCache(model, previewSize);
        }

        public async Task LoadPreviewToMemoryCacheAsync(IDAMImageModel model, PreviewSizeEnum previewSize, CancellationToken cancellationToken)
        {
            try
            {
                var parameters = new ImageGetPreviewParameters(model, previewSize);
                // This preloads the preview into memory without returning it, and ignores
                // cancellation.
                await _previewGetter.LoadPreviewToMemoryCacheAsync(parameters, cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void Init()
        {
            _previewGetter.CleanDiskCache();
        }
    }
}
