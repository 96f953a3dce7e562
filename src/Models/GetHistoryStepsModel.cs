using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Events;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Services;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Settings.Trace;
using DBCoreWinWrapper;
using Sydalin.Core.Documents;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.Models
{
    /// <summary>
    /// Brings a catalog image's stored states into the history of its open editor document: the
    /// document goes to the image's current state, whose history service (DAMHistoryService) then
    /// steps through the stored states.
    /// </summary>
    public class GetHistoryStepsModel
    {
        private readonly IDBManager _dbManager;

        public GetHistoryStepsModel(IDBManager dbManager, IRenderManager renderManager, ILayersManager layersManager,
            IBrushService brushService, IUIController uiController, IDebugSettingsProvider debugSettingsProvider)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
        }

        /// <summary>
        /// Returns true once the history is loaded; an image without stored states keeps the
        /// document's own first step.
        /// </summary>
        public async Task<bool> LoadHistory(ISydalinImageDocument document, DAMDeserializeSpecific deserializeSpecific,
            IDAMImageModel model, CancellationToken cancellationToken)
        {
            var states = await _dbManager.GetImageStatesAsync(model).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            // Without a current state the newest stored one is taken.
            var currentState = model.CurrentState ?? states.LastOrDefault();
            if (currentState != null)
            {
                await document.HistoryService.ToStepAsync(document, deserializeSpecific, currentState.Guid, cancellationToken).ConfigureAwait(false);
            }

            EventContainer.EventInstance.EventAggregator.GetEvent<HistoryEvents.HistoryLoaded>().Publish();
            return true;
        }

        /// <summary>
        /// Moves the open document of the image to a state that was just added to the image.
        /// </summary>
        public Task AddStateToHistoryAsync(ISydalinImageDocument document, SydalinDeserializeSpecific deserializeSpecific,
            IDBImageStateWrapper state, IDAMImageModel model, CancellationToken cancellationToken, IHistoryStateLoader historyStateLoader)
        {
            if (document?.HistoryService == null || state == null)
            {
                return Task.CompletedTask;
            }

            return document.HistoryService.ToStepAsync(document, deserializeSpecific, state.Guid, cancellationToken);
        }
    }
}
