/*
 * Four preferred item heights, ordered from smallest to largest.
 */
namespace Sydalin.DAM.Core.Enums
{
    public enum PreferredItemHeightEnum
    {
        Small,
        Medium,
        Large,
        VeryLarge
    }
}
