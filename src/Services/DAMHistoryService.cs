/*
 * Each history override first lets the base HistoryService move the editor. It then finds the
 * catalog image by the document's Guid in the storage's image cache and moves that image's current
 * state to match. After that, a preview rebuild is queued for the image. When the cache has no
 * model for the document, only the base behaviour runs and the catalog is left as it was. The four
 * fields are set once in the constructor and are shared by all of these paths.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Core.Services;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using DBCoreWinWrapper;
using Sydalin.Core.Documents;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Storages;

namespace Sydalin.DAM.Core.Services
{
    /// <summary>
    /// The editor history of a catalog image's document. Its steps are the image's stored states:
    /// after the editor moves (undo, redo, a chosen step), the matching state becomes the image's
    /// current state in the catalog and the image's preview is rebuilt.
    /// </summary>
    public class DAMHistoryService : HistoryService
    {
        private readonly IDBManager _dbManager;
        private readonly DAMStorage _storage;
        private readonly SydalinImageDocument _document;
        private readonly IPreviewManager _previewManager;

        public DAMHistoryService(HistoryManager historyManager, IDBManager dbManager, DAMStorage storage, SydalinImageDocument document,
            IPreviewManager previewManager, IRenderManager renderManager, ILayersManager layersManager, IBrushService brushService,
            IApplicationInfo applicationInfo)
            : base(historyManager)
        {
            // Each kept dependency is checked here, so a null argument throws at construction
            // rather than on a later history call.
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _document = document.OrThrowIfNull(nameof(document));
            _previewManager = previewManager.OrThrowIfNull(nameof(previewManager));
        }

        /// <summary>
        /// Stores a new original state for the image and makes it current.
        /// </summary>
        public override async Task AddOriginalStepAsync()
        {
            // The base step is added first. If the image is not cached, the method returns right
            // after, and only that base step exists.
            await base.AddOriginalStepAsync().ConfigureAwait(false);
            if (!TryGetImage(out var image))
            {
                return;
            }

            // The new state gets a fresh Guid, FirstStepName as its name, no data, hash or crop
            // info, IsOriginal set to true, and orientation 1L.
            var state = await _dbManager.CreateImageStateAsync(Guid.NewGuid().ToString(), FirstStepName, null, null, true, null, 1L).ConfigureAwait(false);
            // AddStateAsync is awaited before the preview is queued, so the rebuild is queued only
            // after the image has its new state.
            await image.AddStateAsync(new ImageStateArgs(state, true, false, false)).ConfigureAwait(false);
            // The document's own token is used here because this override receives none from its
            // caller.
            UpdatePreview(image, _document.CancellationToken);
        }

        public override async Task UndoAsync(ISydalinImageDocument document, IDeserializeSpecific<ISydalinImageDocument> deserializeSpecific, CancellationToken cancellationToken)
        {
            await base.UndoAsync(document, deserializeSpecific, cancellationToken).ConfigureAwait(false);
            // An editor undo moves one position back in the image's stored state order.
            await MoveCurrentStateAsync(-1, cancellationToken).ConfigureAwait(false);
        }

        public override async Task RedoAsync(ISydalinImageDocument document, IDeserializeSpecific<ISydalinImageDocument> deserializeSpecific, CancellationToken cancellationToken)
        {
            await base.RedoAsync(document, deserializeSpecific, cancellationToken).ConfigureAwait(false);
            // An editor redo moves one position forward in the same order.
            await MoveCurrentStateAsync(1, cancellationToken).ConfigureAwait(false);
        }

        public override async Task ToStepAsync(ISydalinImageDocument document, IDeserializeSpecific<ISydalinImageDocument> deserializeSpecific, string stepId, CancellationToken cancellationToken)
        {
            await base.ToStepAsync(document, deserializeSpecific, stepId, cancellationToken).ConfigureAwait(false);
            // The step id is matched against the state Guids. When nothing matches, FirstOrDefault
            // gives null, and SetCurrentStateAsync then does nothing.
            if (TryGetImage(out var image))
            {
                var states = await image.GetImageStatesAsync().ConfigureAwait(false);
                await SetCurrentStateAsync(image, states.FirstOrDefault(x => x.Guid == stepId), cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Steps through the stored states in their order; at either end nothing changes.
        /// </summary>
        private async Task MoveCurrentStateAsync(int offset, CancellationToken cancellationToken)
        {
            // With no current state there is no position to move from, so undo and redo leave the
            // catalog unchanged.
            if (!TryGetImage(out var image) || image.CurrentState == null)
            {
                return;
            }

            var states = await image.GetImageStatesAsync().ConfigureAwait(false);
            // FindIndex gives -1 when the current state is not in the list. Take states [A, B, C]
            // with B current: undo gives 1 + (-1) = 0, which is A. From A, undo gives -1 and
            // nothing changes. If the current state is missing from the list, redo gives -1 + 1 =
            // 0 and jumps to A.
            var index = states.FindIndex(x => x.Guid == image.CurrentState.Guid) + offset;
            if (index >= 0 && index < states.Count)
            {
                await SetCurrentStateAsync(image, states[index], cancellationToken).ConfigureAwait(false);
            }
        }

        private async Task SetCurrentStateAsync(IDAMImageModel image, IDBImageStateWrapper state, CancellationToken cancellationToken)
        {
            // Null arrives when ToStepAsync found no state for the step id, so neither the state
            // nor the preview changes.
            if (state == null)
            {
                return;
            }

            // The editor keeps its own undo, so no catalog undo step is added.
            await image.SetCurrentStateAsync(new ImageStateArgs(state, true, false, false)).ConfigureAwait(false);
            // The preview rebuild is queued with the caller's token rather than the document's.
            UpdatePreview(image, cancellationToken);
        }

        private void UpdatePreview(IDAMImageModel image, CancellationToken cancellationToken)
        {
            // The size comes from the preview manager, and image.SetImagePreview is the callback
            // handed over for the result.
            var parameters = new ImageGetPreviewParameters(image, _previewManager.GetNeededPreviewSize(), image.SetImagePreview, true);
            _previewManager.EnqueueUpdatePreview(parameters, cancellationToken);
        }

        private bool TryGetImage(out IDAMImageModel image)
        {
            // The lookup is by the document's Guid. It returns false when the catalog cache holds
            // no model for that document, and the callers then skip all catalog work.
            return _storage.ImageCache.TryGetImageModelByGuid(_document.Guid, out image);
        }
    }
}
