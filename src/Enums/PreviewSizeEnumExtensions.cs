using System;
using System.Linq;

namespace Sydalin.DAM.Core.Enums
{
    public static class PreviewSizeEnumExtensions
    {
        /// <summary>
        /// The next smaller size by numeric value: Large, Medium, Small, Stripe, Tiny. False for
        /// Tiny, which has none.
        /// </summary>
        public static bool TryGetPrevious(this PreviewSizeEnum previewSize, out PreviewSizeEnum previousSize)
        {
            var smallerSizes = Enum.GetValues(typeof(PreviewSizeEnum))
                                   .Cast<PreviewSizeEnum>()
                                   .Where(x => x < previewSize)
                                   .ToList();

            previousSize = smallerSizes.Any() ? smallerSizes.Max() : previewSize;
            return smallerSizes.Any();
        }
    }
}
