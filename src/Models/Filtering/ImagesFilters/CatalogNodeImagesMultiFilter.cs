/*
 * Attribute filter where choices add up: each chosen flag is toggled on or off with XOR, and an
 * image gets only the bit for its own star rating.
 */
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Models.Filtering.ImagesFilters
{
    public class CatalogNodeImagesMultiFilter : CatalogNodeImagesFilter
    {
        public CatalogNodeImagesMultiFilter(IDAMSettings settings, string extendedId) : base(settings, extendedId)
        {
        }

        protected override void ToggleFilter(FilterTypeEnum attributesFilter)
        {
            // For example, from AllPhotos, choosing Picks gives Picks, then ColorRed gives Picks |
            // ColorRed, then Picks again gives ColorRed. Toggling the last bit off leaves None,
            // which the base turns back into AllPhotos.
            _filterSettings.AttributesFilter ^= attributesFilter;
        }

        protected override FilterTypeEnum GetFilterForRating(IDAMImageModel model, FilterTypeEnum filterType)
        {
            // Ratings outside 0 to 5 add no rating bit.
            switch (model.Rating)
            {
                case 0:
                    filterType |= FilterTypeEnum.Unstarred;
                    break;
                case 1:
                    filterType |= FilterTypeEnum.OneStar;
                    break;
                case 2:
                    filterType |= FilterTypeEnum.TwoStars;
                    break;
                case 3:
                    filterType |= FilterTypeEnum.ThreeStars;
                    break;
                case 4:
                    filterType |= FilterTypeEnum.FourStars;
                    break;
                case 5:
                    filterType |= FilterTypeEnum.FiveStars;
                    break;
            }

            return filterType;
        }
    }
}
