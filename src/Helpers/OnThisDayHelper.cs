/*
 * Returns true when the image date shares today's day and month but not its year; 29 February
 * matches only in leap years.
 */
using System;

namespace Sydalin.DAM.Core.Helpers
{
    public static class OnThisDayHelper
    {
        public static bool IsCorrectDateForOnThisDay(DateTime currentDate, DateTime imageDate)
        {
            return imageDate.Year != currentDate.Year && imageDate.Day == currentDate.Day && imageDate.Month == currentDate.Month;
        }
    }
}
