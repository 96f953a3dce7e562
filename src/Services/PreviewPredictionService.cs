/*
 * Each request cancels the token of the previous one and starts an unawaited task. That task first
 * fetches a Large preview of the shown image if the current one is missing, smaller or belongs to
 * another state, and hands it to onUpdated. It then queues lowest-priority loads of the Large
 * previews of the gallery neighbours at +1 and -1 into the memory cache. The only state shared
 * between calls is the latest CancellationTokenSource, which both the fetch and the queued loads
 * observe.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Services
{
    /// <summary>
    /// Fetches a better preview for the image shown in the editor and, predicting the user's next
    /// step, loads the previews of its gallery neighbours into the memory cache. A new request
    /// cancels the previous one.
    /// </summary>
    public class PreviewPredictionService
    {
        /// <summary>
        /// Large is the size that is both fetched and preloaded. The test current.PreviewSize &lt;
        /// PredictedSize relies on the enum's ordering of sizes.
        /// </summary>
        private const PreviewSizeEnum PredictedSize = PreviewSizeEnum.Large;
        /// <summary>
        /// The next image is queued before the previous one.
        /// </summary>
        private static readonly int[] NeighbourOffsets = { 1, -1 };

        private readonly IPreviewManager _previewManager;
        private readonly GalleryManager _galleryManager;
        private readonly ITaskManager _taskManager;
        /// <summary>
        /// Only the latest source is kept; the source it replaces is cancelled first.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public PreviewPredictionService(IPreviewManager previewManager, GalleryManager galleryManager, ITaskManager taskManager)
        {
            _previewManager = previewManager.OrThrowIfNull(nameof(previewManager));
            _galleryManager = galleryManager.OrThrowIfNull(nameof(galleryManager));
            _taskManager = taskManager.OrThrowIfNull(nameof(taskManager));
        }

        public void GetPreviewsWithPrediction(IDAMImageModel model, IImagePreviewDataModel current, Action<IImagePreviewDataModel> onUpdated)
        {
            // Cancelling first makes an earlier request still in flight skip its onUpdated call
            // and pass a cancelled token to its queued neighbour loads.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            // The task is not awaited, so GetPreviewsAsync handles its own exceptions.
            GetPreviewsAsync(model, current, onUpdated, _cancellationTokenSource.Token).DontAwait();
        }

        private async Task GetPreviewsAsync(IDAMImageModel model, IImagePreviewDataModel current, Action<IImagePreviewDataModel> onUpdated, CancellationToken token)
        {
            try
            {
                // A current preview of the wanted size and of the image's current state is kept.
                if (current == null || current.PreviewSize < PredictedSize || current.StateHash != model.CurrentState?.Hash)
                {
                    // Reached only when there is no current preview, when it is smaller than
                    // Large, or when its StateHash differs from the current state's Hash.
                    var preview = await _previewManager.GetPreviewAsync(model, PredictedSize, token).ConfigureAwait(false);
                    // The token is checked again after the await, so a preview that arrives after
                    // a newer request has started is dropped. A null preview is never reported.
                    if (preview != null && !token.IsCancellationRequested)
                    {
                        onUpdated(preview);
                    }
                }

                foreach (var offset in NeighbourOffsets)
                {
                    // A null ImageSelector or a missing neighbour gives null, and that offset is
                    // skipped.
                    var neighbour = _galleryManager.ImageSelector?.GetImageModelRelativeTo(model.Guid, offset);
                    // Neighbours whose Large preview is already in the memory cache are not queued
                    // again.
                    if (neighbour != null && !_previewManager.IsPreviewInMemoryCache(neighbour, PredictedSize))
                    {
                        // The queued work starts the load without awaiting it. The token goes with
                        // it, so a newer request cancels any pending load. The lambda captures the
                        // neighbour found in this iteration.
                        _taskManager.Schedule(() => _previewManager.LoadPreviewToMemoryCacheAsync(neighbour, PredictedSize, token).DontAwait(),
                            PriorityEnum.Lowest, SubPriorityEnum.Normal);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // Cancellation is swallowed silently. Any other failure is logged as a warning
                // rather than rethrown, because no caller awaits this task.
                Log.Warning(e);
            }
        }
    }
}
