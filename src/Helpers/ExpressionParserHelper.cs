/*
 * Expands every $MAT_FUNCTION[...] block in a filter string into the value of its arithmetic
 * expression. Before evaluation, the names dayInterval, currentDate and currentDayInterval are
 * swapped for numbers taken from the current UTC time. ParseFilterConditions finds each block,
 * PrepareExpressionToEvaluate substitutes the names, and DataTable.Compute evaluates the result.
 */
using Common.Core.Helpers;
using System;
using System.Data;

namespace Sydalin.DAM.Core.Helpers
{
    internal static class ExpressionParserHelper
    {
        private const string MathFunctionStartText = "$MAT_FUNCTION[";
        private const string MathFunctionEndText   = "]";

        private const string DayIntervalParameter = "dayInterval";
        private const string CurrentDateParameter = "currentDate";
        private const string CurrentDayIntervalParameter = "currentDayInterval";

        private const int DayIntervalSeconds = 24 * 60 * 60;
        private static long CurrentDateTime => DateTimeHelper.GetTimeStamp();
        private static DateTimeOffset CurrentDate => DateTimeOffset.UtcNow.UtcDateTime.Date;
        /// <summary>
        /// Gives the seconds elapsed since today's UTC midnight: the current timestamp minus the
        /// Unix seconds of that midnight.
        /// </summary>
        private static long CurrentDayInterval => CurrentDateTime - CurrentDate.ToUnixTimeSeconds();

        public static string ParseFilterConditions(string filterConditions)
        {
            var modifiedFilterConditions = filterConditions;
            var startIndex = 0;
            // Scanning resumes from the replaced block's start, because the replacement is shorter
            // and the text after it has shifted; if no closing bracket follows, the loop stops and
            // later blocks stay unexpanded.
            while ((startIndex = modifiedFilterConditions.IndexOf(MathFunctionStartText, startIndex)) >= 0)
            {
                var endIndex = modifiedFilterConditions.IndexOf(MathFunctionEndText, startIndex);
                if (endIndex <= startIndex)
                    break;

                var expressionStartIndex = startIndex + MathFunctionStartText.Length;
                var expressionLength = endIndex - expressionStartIndex;
                var expression = PrepareExpressionToEvaluate(modifiedFilterConditions.Substring(
                    expressionStartIndex,
                    expressionLength
                ));

                var dataTable = new DataTable();
                var evaluatedExpression = dataTable.Compute(expression, null);
                var textToReplace = modifiedFilterConditions.Substring(startIndex, endIndex - startIndex + 1);
                // Replace swaps every identical block at once; for example
                // "x>$MAT_FUNCTION[currentDate-dayInterval]" becomes "x>" followed by the
                // timestamp minus 86400.
                modifiedFilterConditions = modifiedFilterConditions.Replace(textToReplace, evaluatedExpression.ToString());
            }

            return modifiedFilterConditions;
        }

        private static string PrepareExpressionToEvaluate(string expr)
        {
            // Replace is ordinal and case-sensitive, so substituting dayInterval first does not
            // touch currentDayInterval, with its capital D.
            var replacePairs = new[]
            {
                new { Name = DayIntervalParameter, Value = (long)DayIntervalSeconds },
                new { Name = CurrentDateParameter, Value = CurrentDateTime },
                new { Name = CurrentDayIntervalParameter, Value = CurrentDayInterval },
            };
            foreach (var x in replacePairs)
            {
                var value = x.Value.ToString();
                expr = expr.Replace(x.Name, value);
            }
            return expr;
        }
    }
}
