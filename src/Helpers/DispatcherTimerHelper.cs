/*
 * Creates a stopped WPF DispatcherTimer that calls the given action on each tick; the caller must
 * start it.
 */
using System;
using System.Windows.Threading;

namespace Sydalin.DAM.Core.Helpers
{
    public static class DispatcherTimerHelper
    {
        public static DispatcherTimer NewTimer(TimeSpan updateInterval, Action onTickAction)
        {
            DispatcherTimer timer = new DispatcherTimer()
            {
                Interval = updateInterval,
                IsEnabled = false,
            };
            // Ticks are raised on the dispatcher thread that created the timer.
            timer.Tick += delegate (object sender, System.EventArgs args)
            {
                onTickAction.Invoke();
            };
            return timer;
        }
    }
}
