/*
 * Tests how ExpressionParserHelper.ParseFilterConditions rewrites the $MAT_FUNCTION[...] blocks in
 * a filter condition. The first test checks that every block is replaced by its computed number
 * and that identical copies all get the same value. The second checks that text with no blocks and
 * a block that is never closed are left as they are, and that a malformed expression throws.
 */
using System;
using Sydalin.DAM.Core.Helpers;
using Xunit;

namespace Sydalin.DAM.Tests.Helpers
{
    public class ExpressionParserHelperTests
    {
        [Fact]
        public void EveryBlockIsEvaluatedAndIdenticalCopiesTogether()
        {
            // UTC midnight of today, in Unix seconds, is the value expected from
            // currentDate-currentDayInterval.
            var midnight = new DateTimeOffset(DateTime.UtcNow.Date).ToUnixTimeSeconds();

            var parsed = ExpressionParserHelper.ParseFilterConditions(
                "a > $MAT_FUNCTION[dayInterval*2] AND b < $MAT_FUNCTION[currentDate-currentDayInterval] OR c > $MAT_FUNCTION[dayInterval*2]");

            // Split on spaces, the result is "a > 172800 AND b < X OR c > 172800", so the computed
            // midnight X is element 6.
            var parts = parsed.Split(' ');
            // Both copies of dayInterval*2 become 172800, which is 2 × 86400, so dayInterval
            // evaluates to a day in seconds.
            Assert.Equal("a > 172800 AND b < " + parts[6] + " OR c > 172800", parsed);
            // currentDate and currentDayInterval are read a moment apart, so a second may tick between them.
            Assert.InRange(long.Parse(parts[6]), midnight - 1, midnight);
        }

        [Fact]
        public void AnUnmatchedBlockIsLeftAsItIsAndBadArithmeticThrows()
        {
            Assert.Equal("Rating > 2", ExpressionParserHelper.ParseFilterConditions("Rating > 2"));
            // The first, closed block is evaluated to 4. The second has no closing bracket and
            // stays in the text unchanged.
            Assert.Equal("x > 4 AND y > $MAT_FUNCTION[2+2",
                ExpressionParserHelper.ParseFilterConditions("x > $MAT_FUNCTION[2+2] AND y > $MAT_FUNCTION[2+2"));
            // "2+" has a missing operand. Any exception counts, since the test doesn't pin down
            // the type.
            Assert.ThrowsAny<Exception>(() => ExpressionParserHelper.ParseFilterConditions("x > $MAT_FUNCTION[2+]"));
        }
    }
}
