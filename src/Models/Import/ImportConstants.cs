/*
 * Holds the four-digit year, two-digit month and two-digit day format strings for import.
 */
namespace Sydalin.DAM.Core.Models.Import
{
    public static class ImportConstants
    {
        public const string ImportYearFormat = "yyyy";
        public const string ImportMonthFormat = "MM";
        public const string ImportDayFormat = "dd";
    }
}
