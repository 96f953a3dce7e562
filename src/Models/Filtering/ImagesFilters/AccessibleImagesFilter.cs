/*
 * Narrows the single-choice filter to images that still exist, rejecting missing ones before the
 * base RAW/JPEG and attribute checks run.
 */
using Sydalin.DAM.Core.Settings;

namespace Sydalin.DAM.Core.Models.Filtering.ImagesFilters
{
    public class AccessibleImagesFilter : CatalogNodeImagesSingleFilter
    {
        public AccessibleImagesFilter(IDAMSettings settings, string extendedId) : base(settings, extendedId)
        {
        }

        protected override bool OnFilter(IDAMImageModel model)
        {
            if (!model.GetIsImageExist())
            {
                return false;
            }

            return base.OnFilter(model);
        }
    }
}
