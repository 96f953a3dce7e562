/*
 * Base for per-node image lists. It keeps the images that pass a RAW/JPEG pair option and a
 * flags-based attribute filter, then sorts them with an ImagesComparer built from the node's sort
 * settings. Sort settings are read lazily from IDAMSettings under the node's extended id, fall
 * back to a subclass default, and are saved back when set. Subclasses decide how a newly chosen
 * filter combines with the current one (ToggleFilter) and which rating bits an image carries
 * (GetFilterForRating). Filter state starts as AllPhotos with RAW/JPEG pairing disabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.DataModels;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Infrastructure.Extensions;

namespace Sydalin.DAM.Core.Models.Filtering
{
    public abstract class CatalogNodeImagesFilter
    {
        SortSettingsDataModel _sortSettings;
        protected readonly IDAMSettings _settings;
        protected readonly string _extendedId;
        /// <summary>
        /// A mutable struct that is changed in place through this field. GetFilterSettings returns
        /// a copy, so changes made to that copy do not reach this filter.
        /// </summary>
        protected ImagesFilterSettings _filterSettings;

        /// <summary>
        /// Merges a new choice into _filterSettings.AttributesFilter; it is called only after the
        /// AllPhotos bit has been cleared.
        /// </summary>
        protected abstract void ToggleFilter(FilterTypeEnum attributesFilter);
        /// <summary>
        /// Adds the model's rating bits to filterType and returns the result.
        /// </summary>
        protected abstract FilterTypeEnum GetFilterForRating(IDAMImageModel model, FilterTypeEnum filterType);

        protected CatalogNodeImagesFilter(IDAMSettings settings, string extendedId)
        {
            _settings = settings;
            _extendedId = extendedId;
            _filterSettings = new ImagesFilterSettings(FilterTypeEnum.AllPhotos, RawJpgPairDisplayOptions.Disabled);
        }

        /// <summary>
        /// Filters first, then sorts the list in place; empty input gives an empty list. The
        /// comparer is rebuilt from GetSortSettings on each call, so subclass overrides take
        /// effect.
        /// </summary>
        public List<IDAMImageModel> FilterImages(IEnumerable<IDAMImageModel> imageModels)
        {
            var comparer = GetImagesComparer(GetSortSettings());
            var imageModelsList = imageModels.Where(OnFilter).ToList();
            imageModelsList.Sort(comparer);

            return imageModelsList;
        }

        public bool AnyFilteredImages(IEnumerable<IDAMImageModel> imageModels)
        {
            return imageModels.Any(OnFilter);
        }

        public void SetSortSettings(SortSettingsDataModel sortSettings)
        {
            // Saved to settings before the cache is replaced, so if saving throws, the cache keeps
            // the old value.
            _settings.SaveSortSettings(_extendedId, sortSettings);
            _sortSettings = sortSettings;
        }

        /// <summary>
        /// Cached after the first read, so later changes to the saved settings are not seen until
        /// SetSortSettings replaces the cache.
        /// </summary>
        public virtual SortSettingsDataModel GetSortSettings()
        {
            if (_sortSettings == null)
            {
                var savedSortSettings = _settings.NodesSortSettings.Original;
                _sortSettings = savedSortSettings.TryGetValue(_extendedId, out var sortSettings)
                    ? sortSettings
                    : GetDefaultSortSettingsDataModel();
            }

            return _sortSettings;
        }

        public ImagesFilterSettings GetFilterSettings()
        {
            return _filterSettings;
        }

        public void SetFilterSettings(FilterTypeEnum attributesFilter)
        {
            SetAttributesFilterSettings(attributesFilter);
        }

        protected virtual SortSettingsDataModel GetDefaultSortSettingsDataModel()
        {
            return new SortSettingsDataModel(ListSortDirection.Ascending);
        }

        protected virtual bool OnFilter(IDAMImageModel model)
        {
            if (IsWrongRawJpgPair(model))
            {
                return false;
            }

            var filterType = _filterSettings.AttributesFilter;
            // AllPhotos or None means no attribute filtering at all.
            if (filterType.IsSet(FilterTypeEnum.AllPhotos) || filterType == FilterTypeEnum.None)
            {
                return true;
            }

            var filterForModel = GetFilterForModel(model);
            // The active filter is checked with IsSet against the model's combined flags built
            // below.
            return filterType.IsSet(filterForModel);
        }

        /// <summary>
        /// RawOnly hides the JPEG half of a pair and JpegOnly hides the RAW half; any other option
        /// keeps both.
        /// </summary>
        private bool IsWrongRawJpgPair(IDAMImageModel model)
        {
            return (_filterSettings.RawJpgFilter == RawJpgPairDisplayOptions.RawOnly &&
                    model.RawJpgType == RawJpgType.Jpeg) ||
                   (_filterSettings.RawJpgFilter == RawJpgPairDisplayOptions.JpegOnly &&
                    model.RawJpgType == RawJpgType.Raw);
        }

        private FilterTypeEnum GetFilterForModel(IDAMImageModel model)
        {
            // Always exactly one of Edited or Unedited, plus at most one flag-type bit, at most
            // one colour bit and the subclass's rating bits. For example, an edited, picked, red
            // image gets Edited | Picks | ColorRed before rating bits are added.
            var filterType = model.GetImageWasEdited() ? FilterTypeEnum.Edited : FilterTypeEnum.Unedited;

            switch (model.ImageFlag)
            {
                case ImageFlagType.NoFlag:
                    filterType |= FilterTypeEnum.NoFlags;
                    break;
                case ImageFlagType.Reject:
                    filterType |= FilterTypeEnum.Rejects;
                    break;
                case ImageFlagType.Pick:
                    filterType |= FilterTypeEnum.Picks;
                    break;
            }

            switch (model.ColorType)
            {
                case ImageColorType.NoColor:
                    filterType |= FilterTypeEnum.Uncolored;
                    break;
                case ImageColorType.Red:
                    filterType |= FilterTypeEnum.ColorRed;
                    break;
                case ImageColorType.Yellow:
                    filterType |= FilterTypeEnum.ColorYellow;
                    break;
                case ImageColorType.Green:
                    filterType |= FilterTypeEnum.ColorGreen;
                    break;
                case ImageColorType.Blue:
                    filterType |= FilterTypeEnum.ColorBlue;
                    break;
                case ImageColorType.Purple:
                    filterType |= FilterTypeEnum.ColorPurple;
                    break;
            }

            filterType = GetFilterForRating(model, filterType);

            return filterType;
        }

        static ImagesComparer GetImagesComparer(SortSettingsDataModel sortSettings)
        {
            return new ImagesComparer(sortSettings);
        }

        /// <summary>
        /// When IsSet finds AllPhotos in the choice, it replaces the whole filter. Otherwise
        /// AllPhotos is cleared first and the subclass merges the choice. A result of None falls
        /// back to AllPhotos.
        /// </summary>
        void SetAttributesFilterSettings(FilterTypeEnum newUserFilter)
        {
            if (newUserFilter.IsSet(FilterTypeEnum.AllPhotos))
            {
                _filterSettings.AttributesFilter = FilterTypeEnum.AllPhotos;
            }
            else
            {
                UnsetAllPhotosFilter();
                ToggleFilter(newUserFilter);
            }

            if (_filterSettings.AttributesFilter == FilterTypeEnum.None)
            {
                _filterSettings.AttributesFilter = FilterTypeEnum.AllPhotos;
            }
        }

        void UnsetAllPhotosFilter()
        {
            // Clears only the AllPhotos bit and keeps any other chosen bits.
            _filterSettings.AttributesFilter &= ~FilterTypeEnum.AllPhotos;
        }

        /// <summary>
        /// Independent of the attribute filter, and nothing is saved to settings.
        /// </summary>
        public void SetRawJpgFilterSettings(RawJpgPairDisplayOptions rawJpgFilter)
        {
            _filterSettings.RawJpgFilter = rawJpgFilter;
        }
    }
}
