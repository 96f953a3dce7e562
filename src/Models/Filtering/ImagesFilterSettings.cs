/*
 * Holds the two parts of an image filter, the attribute flags and the RAW/JPEG pair option; as a
 * struct it is copied on every assignment and return.
 */
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Models.Filtering
{
    public struct ImagesFilterSettings
    {
        public ImagesFilterSettings(FilterTypeEnum attributesFilter, RawJpgPairDisplayOptions rawJpgFilter)
        {
            AttributesFilter = attributesFilter;
            RawJpgFilter = rawJpgFilter;
        }

        public FilterTypeEnum AttributesFilter { get; set; }
        public RawJpgPairDisplayOptions RawJpgFilter { get; set; }
    }
}
