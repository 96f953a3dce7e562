// Stand-in for Sydalin.DAM.Infrastructure.Extensions (outside DAM framework): working replacement, the flag test src/ uses.
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Infrastructure.Extensions
{
    public static class FilterTypeEnumExtensions
    {
        /// <summary>
        /// True when the value has any of the given flags.
        /// </summary>
        public static bool IsSet(this FilterTypeEnum value, FilterTypeEnum flags)
        {
            return (value & flags) != 0;
        }
    }
}
