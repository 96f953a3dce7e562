/*
 * Checks OnThisDayHelper.IsCorrectDateForOnThisDay, which decides whether a capture date counts as
 * "on this day" for a given today. Only the same month and day in a different year should match.
 */
using System;
using Sydalin.DAM.Core.Helpers;
using Xunit;

namespace Sydalin.DAM.Tests.Helpers
{
    public class OnThisDayHelperTests
    {
        [Theory]
        [InlineData("2026-12-13", "2019-12-13", true)]
        [InlineData("2026-12-13", "2026-12-13", false)]
        [InlineData("2026-12-13", "2019-12-14", false)]
        [InlineData("2026-12-13", "2019-11-13", false)]
        public void SameMonthAndDayInAnotherYearOnly(string today, string captured, bool expected)
        {
            // Each capture time is moved to 15:00, so a match can't depend on the capture falling
            // exactly at midnight. A date in the same year, or one day or one month off, doesn't
            // match.
            Assert.Equal(expected, OnThisDayHelper.IsCorrectDateForOnThisDay(DateTime.Parse(today), DateTime.Parse(captured).AddHours(15)));
        }
    }
}
