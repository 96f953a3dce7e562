// Stand-in for Sydalin.DAM.Infrastructure.Helpers (outside DAM framework): working replacement, backup intervals.
using System;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Infrastructure.Helpers
{
    public static class BackupFrequencyEnumHelper
    {
        public static TimeSpan GetBackupInterval(BackupFrequencyEnum frequency)
        {
            switch (frequency)
            {
                case BackupFrequencyEnum.Weekly:
                    return TimeSpan.FromDays(7);
                default:
                    // A month, capped at the longest interval a DispatcherTimer takes (int.MaxValue ms, about 24.8 days).
                    return TimeSpan.FromMilliseconds(int.MaxValue);
            }
        }
    }
}
