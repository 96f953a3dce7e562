/*
 * Settings for gallery and view choices, the selected document and node, import, backup and cache
 * limits, preview sizes, per-node sort settings, recent searches, and launch, onboarding and
 * survey flags. Load reads them and IsExist checks whether stored settings exist.
 */
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Infrastructure.DataModels;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Settings
{
    public interface IDAMSettings
    {
        PreferredItemHeightEnum SelectedGalleryItemHeight { get; set; }
        RawJpgPairDisplayOptions SelectedRawJpgPairDisplayOption { get; set; }

        /// <summary>
        /// The unit is milliseconds, so a value of 2000 means two seconds.
        /// </summary>
        int UpdateFolderContentTimeoutMilliseconds { get; set; }

        string SelectedDocumentGuid { get; set; }
        string SelectedNodeId { get; set; }
        int MaxImportsCountToShow { get; }
        int MinIntervalBetweenImportsMinutes { get; }
        NavigationToViewRightPanelEnum SelectedRightPanelView { get; set; }
        ViewModesEnum SelectedViewMode { get; set; }
        string LastCatalogPath { get; set; }
        BackupFrequencyEnum BackupFrequency { get; set; }
        /// <summary>
        /// Counted in bytes, so a limit of 1073741824 is 1 GiB.
        /// </summary>
        long MaxCacheBackupsSizeInBytes { get; set; }
        int SumPreviewSizeMb { get; }
        /// <summary>
        /// This is a string while SumPreviewSizeMb is an int, so callers must parse it before using
        /// it as a number.
        /// </summary>
        string RAMCacheSizeMb { get; }
        DictionaryProxy<PreviewSizeEnum, int> PreviewSizes { get; }
        DictionaryProxy<string, SortSettingsDataModel> NodesSortSettings { get; }
        List<RecentSearchDataModel> LastSearchResults { get; }
        bool SuppressFullImageLoad { get; }
        int PreviewQueueThreadsCount { get; }
        List<string> CatalogsHistory { get; set; }
        bool IsFirstLaunch { get; set; }
        int LaunchNumber { get; set; }
        bool IsHistogramVisible { get; set; }

        /// <summary>
        /// Written fully qualified because System is not imported in this file.
        /// </summary>
        System.DateTime CurrentDate { get; set; }
        bool IsNewOnboardingNeeded { get; set; }
        bool IsSurveySkipped { get; set; }
        bool IsSurveyCompleted { get; set; }
        /// <summary>
        /// Stores one node's sort data by id; NodesSortSettings is keyed by a string, matching the
        /// nodeId argument here.
        /// </summary>
        void SaveSortSettings(string nodeId, SortSettingsDataModel dataModel);
        void SetLastSearchResults(IEnumerable<RecentSearchDataModel> searchResults);

        void Load();
        bool IsExist();
    }
}
