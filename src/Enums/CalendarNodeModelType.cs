/*
 * Lists the granularities a calendar node can have: year, month or day.
 */
namespace Sydalin.DAM.Core.Enums
{
    public enum CalendarNodeModelType
    {
        Month,
        Year,
        Day
    }
}
