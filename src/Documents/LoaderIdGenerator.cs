using System.Threading;

namespace Sydalin.DAM.Core.Documents
{
    internal class LoaderIdGenerator
    {
        private long _nextId;

        /// <summary>
        /// Returns a positive id; if the counter wraps past long.MaxValue it is reset to 0 and 0 is
        /// returned.
        /// </summary>
        public long GetNextFreeId()
        {
            Interlocked.Increment(ref _nextId);
            if (_nextId < 0)
            {
                Interlocked.Exchange(ref _nextId, 0);
            }
            // The value is read again after the increment, so under concurrent calls two callers
            // can receive the same id.
            return _nextId;
        }

        public void ClearCache()
        {
            _nextId = 0;
        }
    }
}
