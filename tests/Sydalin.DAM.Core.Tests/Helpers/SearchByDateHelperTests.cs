using Sydalin.DAM.Core.Helpers;
using Xunit;

namespace Sydalin.DAM.Tests.Helpers
{
    public class SearchByDateHelperTests
    {
        [Theory]
        [InlineData("ja", 1, "January")]
        [InlineData("JU", 6, "June")]
        [InlineData("jul", 7, "July")]
        [InlineData("m", 3, "March")]
        [InlineData("December", 12, "December")]
        public void TheFirstMonthWhoseNameStartsWithThePatternIgnoringCase(string pattern, int number, string name)
        {
            var month = SearchByDateHelper.GetMonthByPattern(pattern);

            Assert.Equal(number, month.Number);
            Assert.Equal(name, month.Name);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("  ")]
        [InlineData("uary")]
        [InlineData("Januaryy")]
        public void NoMonthForABlankOrUnmatchedPattern(string pattern)
        {
            Assert.Null(SearchByDateHelper.GetMonthByPattern(pattern));
        }
    }
}
