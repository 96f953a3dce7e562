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
                    return TimeSpan.FromDays(30);
            }
        }
    }
}
