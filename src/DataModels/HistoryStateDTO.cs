/*
 * Carries an image guid and a cancellation token together as one immutable value; neither is
 * validated.
 */
using System.Threading;

namespace Sydalin.DAM.Core.DataModels
{
    public class HistoryStateDTO
    {
        public string Guid { get; }
        public CancellationToken CancellationToken { get; }

        public HistoryStateDTO(string guid, CancellationToken cancellationToken)
        {
            Guid = guid;
            CancellationToken = cancellationToken;
        }
    }
}
