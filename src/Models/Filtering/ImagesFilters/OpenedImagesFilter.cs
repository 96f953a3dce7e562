/*
 * Filter for existing images that always sorts by import date in descending order, whatever sort
 * settings the node has saved.
 */
using System.ComponentModel;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.DataModels;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Models.Filtering.ImagesFilters
{
    public class OpenedImagesFilter : AccessibleImagesFilter
    { 
        readonly SortSettingsDataModel _openedImagesSortSettings =
            new SortSettingsDataModel(SortTypeEnum.ByImportDate, ListSortDirection.Descending);

        public OpenedImagesFilter(IDAMSettings settings, string extendedId) : base(settings, extendedId)
        {
        }

        protected override SortSettingsDataModel GetDefaultSortSettingsDataModel()
        {
            return _openedImagesSortSettings;
        }

        /// <summary>
        /// Bypasses both the cache and the saved settings, so FilterImages keeps this fixed order
        /// even after SetSortSettings has stored other settings.
        /// </summary>
        public override SortSettingsDataModel GetSortSettings()
        {
            return _openedImagesSortSettings;
        }
    }
}
