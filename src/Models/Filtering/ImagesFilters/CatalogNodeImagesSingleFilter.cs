/*
 * Attribute filter where each choice replaces the previous one, and rating bits are cumulative, so
 * a higher rating also carries every lower star bit.
 */
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Models.Filtering.ImagesFilters
{
    public class CatalogNodeImagesSingleFilter : CatalogNodeImagesFilter
    {
        public CatalogNodeImagesSingleFilter(IDAMSettings settings, string extendedId) : base(settings, extendedId)
        {
        }

        /// <summary>
        /// A rating of n gets OneStar through the n-star bit; for example, 3 gives OneStar |
        /// TwoStars | ThreeStars. A rating of 0 gets Unstarred only, and ratings outside 0 to 5 get
        /// no rating bit.
        /// </summary>
        protected override FilterTypeEnum GetFilterForRating(IDAMImageModel model, FilterTypeEnum filterType)
        {
            switch (model.Rating)
            {
                case 0:
                    filterType |= FilterTypeEnum.Unstarred;
                    break;
                case 1:
                    filterType |= FilterTypeEnum.OneStar;
                    break;
                case 2:
                    filterType |= FilterTypeEnum.OneStar | FilterTypeEnum.TwoStars;
                    break;
                case 3:
                    filterType |= FilterTypeEnum.OneStar | FilterTypeEnum.TwoStars | FilterTypeEnum.ThreeStars;
                    break;
                case 4:
                    filterType |= FilterTypeEnum.OneStar | FilterTypeEnum.TwoStars | FilterTypeEnum.ThreeStars |
                                  FilterTypeEnum.FourStars;
                    break;
                case 5:
                    filterType |= FilterTypeEnum.OneStar | FilterTypeEnum.TwoStars | FilterTypeEnum.ThreeStars |
                                  FilterTypeEnum.FourStars | FilterTypeEnum.FiveStars;
                    break;
            }

            return filterType;
        }

        protected override void ToggleFilter(FilterTypeEnum attributesFilter)
        {
            // Replaces the whole attribute filter with the choice, dropping any earlier selection.
            _filterSettings.AttributesFilter = attributesFilter;
        }
    }
}
