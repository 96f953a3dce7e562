// Stand-in for Common.Infrastructure.DataModels (outside framework): working replacement, progress state read by the progress UI.
using System.Threading;

namespace Common.Infrastructure.DataModels
{
    /// <summary>
    /// The state of one long-running operation: its title, percentage and, when it can be
    /// cancelled, the token source that cancels it.
    /// </summary>
    public class ProgressInfo
    {
        public ProgressInfo(string title, bool canBeCanceled = false, CancellationTokenSource tokenSource = null)
        {
            Title = title;
            CanBeCanceled = canBeCanceled;
            TokenSource = tokenSource;
        }

        public string Title { get; }

        public bool CanBeCanceled { get; }

        public CancellationTokenSource TokenSource { get; }

        public double ProgressPercent { get; private set; }

        public int TotalItems { get; private set; }

        public void UpdateProgressPercent(double progressPercent)
        {
            ProgressPercent = progressPercent;
        }

        public void SetTotalItems(int totalItems)
        {
            TotalItems = totalItems;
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
