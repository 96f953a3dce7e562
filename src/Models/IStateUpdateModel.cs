/*
 * Describes one image state update: the copied image, an original-state-changed flag and an
 * optional base state id, plus async calls to check a state, get the edited state, or build an
 * original with crop.
 */
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Models
{
    public interface IStateUpdateModel
    {
        IDAMImageModel CopiedImage { get; }
        bool OriginalStateChanged { get; }
        long? BaseStateId { get; }

        Task<IDBImageStateWrapper> CheckCanUpdatedStateAsync(IDBImageStateWrapper stateToUpdateRecord);
        Task<IDBImageStateWrapper> GetEditedStateAsync();
        Task<IDBImageStateWrapper> MakeOriginalWithCropAsync(IDBImageStateWrapper state, ParsedDocumentState defaultState);
    }
}
