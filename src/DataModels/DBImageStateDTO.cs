/*
 * Pairs one database image-state wrapper with a cancellation token so that both travel as a single
 * immutable object; neither value is checked for null.
 */
using System.Threading;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.DataModels
{
    public class DBImageStateDTO
    {
        public DBImageStateDTO(IDBImageStateWrapper dBImageStateWrapper, CancellationToken cancellationToken)
        {
            ImageStateWrapper = dBImageStateWrapper;
            CancellationToken = cancellationToken;
        }

        public IDBImageStateWrapper ImageStateWrapper { get; }
        public CancellationToken CancellationToken { get; }
    }
}
