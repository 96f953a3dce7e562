/*
 * Collects image-state wrappers keyed by image guid, together with one cancellation token shared
 * by the whole batch. The wrappers are stored as given and are not copied.
 */
using System.Collections.Generic;
using System.Threading;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.DataModels
{
    public class DBImagesStatesDTO
    {
        public CancellationToken CancellationToken { get; }

        private IDictionary<string, IDBImageStateWrapper> _imagesStates;

        public DBImagesStatesDTO(CancellationToken cancellationToken)
        {
            CancellationToken = cancellationToken;
            _imagesStates = new Dictionary<string, IDBImageStateWrapper>();
        }

        public void AddState(string guid, IDBImageStateWrapper state)
        {
            // Dictionary.Add throws ArgumentException if the guid was already added, and
            // ArgumentNullException for a null guid.
            _imagesStates.Add(guid, state);
        }

        public IDBImageStateWrapper GetSate(string guid)
        {
            // Throws KeyNotFoundException when the guid was never added.
            return _imagesStates[guid];
        }
    }
}
