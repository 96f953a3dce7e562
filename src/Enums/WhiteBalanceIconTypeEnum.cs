/*
 * White balance icon kinds; Unknown is zero, the default value.
 */
namespace Sydalin.DAM.Core.Enums
{
    public enum WhiteBalanceIconTypeEnum
    {
        Unknown = 0,
        Auto = (1 << 0),
        Manual = (1 << 1),
    }
}
