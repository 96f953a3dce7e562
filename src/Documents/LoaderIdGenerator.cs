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
            long id = Interlocked.Increment(ref _nextId);
            if (id < 0)
            {
                Interlocked.Exchange(ref _nextId, 0);
                id = 0;
            }
            // The value returned by the increment is used, so under concurrent calls each caller
            // receives its own id.
            return id;
        }

        public void ClearCache()
        {
            _nextId = 0;
        }
    }
}
