using System;
using System.Linq;
using Common.Localizer;
using Sydalin.DAM.Core.DataModels;

namespace Sydalin.DAM.Core.Helpers
{
    internal static class SearchByDateHelper
    {
        /// <summary>
        /// The first month, in calendar order, whose name in the current culture starts with the
        /// pattern, ignoring case; "ja" gives January. Null for an empty pattern or no match.
        /// </summary>
        public static MonthDTO GetMonthByPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
            {
                return null;
            }

            var culture = Translator.Instance.GetCurrentCulture();
            // MonthNames has a 13th, empty entry for 13-month calendars, which never matches.
            var monthNames = culture.DateTimeFormat.MonthNames;
            var index = Array.FindIndex(monthNames, x => !string.IsNullOrEmpty(x) && x.StartsWith(pattern, true, culture));

            return index >= 0 ? new MonthDTO(index + 1, monthNames[index]) : null;
        }
    }
}
