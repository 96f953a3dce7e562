/*
 * Filter for existing images that is always sorted by trashed date, whatever sort settings are
 * saved for the node.
 */
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.DataModels;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Models.Filtering.ImagesFilters
{
    public class TrashImagesFilter : AccessibleImagesFilter
    {
        readonly SortSettingsDataModel _trashSortSettings =
            new SortSettingsDataModel(SortTypeEnum.ByTrashedDate);

        public TrashImagesFilter(IDAMSettings settings, string extendedId) : base(settings, extendedId)
        {
        }

        protected override SortSettingsDataModel GetDefaultSortSettingsDataModel()
        {
            return _trashSortSettings;
        }

        /// <summary>
        /// Returns the same instance on every call, so FilterImages always builds its comparer from
        /// this fixed setting.
        /// </summary>
        public override SortSettingsDataModel GetSortSettings()
        {
            return _trashSortSettings;
        }
    }
}
