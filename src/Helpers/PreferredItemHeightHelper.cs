using Sydalin.DAM.Core.Enums;

namespace Sydalin.DAM.Core.Helpers
{
    public static class PreferredItemHeightHelper
    {
        /// <summary>
        /// The preview size the gallery loads for a thumbnail height. The two largest heights both
        /// use Large, the biggest preview.
        /// </summary>
        public static PreviewSizeEnum ToPreviewSize(this PreferredItemHeightEnum preferredItemHeight)
        {
            switch (preferredItemHeight)
            {
                case PreferredItemHeightEnum.Small:
                    return PreviewSizeEnum.Small;
                case PreferredItemHeightEnum.Medium:
                    return PreviewSizeEnum.Medium;
                default:
                    return PreviewSizeEnum.Large;
            }
        }
    }
}
