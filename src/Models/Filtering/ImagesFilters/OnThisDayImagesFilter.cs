/*
 * Filter for existing images whose default order, used when the node has no saved sort settings,
 * is ByDate, which the comparer sorts by capture time.
 */
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.DataModels;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Models.Filtering.ImagesFilters
{
    public class OnThisDayImagesFilter : AccessibleImagesFilter
    {
        public OnThisDayImagesFilter(IDAMSettings settings, string extendedId) : base(settings, extendedId)
        {
        }

        protected override SortSettingsDataModel GetDefaultSortSettingsDataModel()
        {
            return new SortSettingsDataModel(SortTypeEnum.ByDate);
        }
    }
}
