// Stand-in for Common.Infrastructure.DataModels (outside framework): plain stand-in, progress reports; the progress UI is the host's, so nothing is kept.
using System.Threading;

namespace Common.Infrastructure.DataModels
{
    /// <summary>
    /// The progress of one long-running operation; nothing reads it back here.
    /// </summary>
    public class ProgressInfo
    {
        public ProgressInfo(string title, bool canBeCanceled = false, CancellationTokenSource tokenSource = null)
        {
        }

        public void UpdateProgressPercent(double progressPercent)
        {
        }

        public void SetTotalItems(int totalItems)
        {
        }
    }

    /// <summary>
    /// Progress shown while the user has to wait (the UI blocks input until it hides).
    /// </summary>
    public class BlockingProgressInfo : ProgressInfo
    {
        public BlockingProgressInfo(string title, CancellationTokenSource tokenSource = null)
            : base(title, tokenSource != null, tokenSource)
        {
        }
    }
}
