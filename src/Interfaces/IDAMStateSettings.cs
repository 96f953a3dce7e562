/*
 * Settings for the catalog location, cache, backup and preview limits, view selections, launch
 * counters and onboarding and survey flags. Load reports success as a bool, Save has no result,
 * and IsExist answers separately, so a caller can check for stored settings before loading.
 */
using System;
using System.Collections.Generic;
using Common.Core.DataModels.CropInfo;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.DataModels;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Interfaces
{
    public interface IDAMStateSettings
    {
        /// <summary>
        /// Typed as a string, not a number, so any caller needing the value must parse it and
        /// handle bad text; the same holds for RAMCacheSizeMb.
        /// </summary>
        string CachePollingInterval { get; set; }
        string CatalogPath { get; set; }
        /// <summary>
        /// Obsolete, so every use gives a compiler warning naming CatalogPath as its replacement.
        /// </summary>
        [Obsolete("Use CatalogPath instead")]
        string LastCatalogPath { get; set; }
        int MaxImportsCountToShow { get; set; }
        int MinIntervalBetweenImportsMinutes { get; set; }
        DictionaryProxy<string, SortSettingsDataModel> NodesSortSettings { get; set; }
        List<RecentSearchDataModel> LastSearchResults { get; set; }
        BackupFrequencyEnum BackupFrequency { get; set; }
        long MaxCacheBackupsSizeInBytes { get; set; }
        DictionaryProxy<PreviewSizeEnum, string> PreviewCachePolicies { get; set; }
        int PreviewQueueThreadsCount { get; set; }
        /// <summary>
        /// Keyed by PreviewSizeEnum, whose XmlEnum names keep stored keys readable.
        /// </summary>
        DictionaryProxy<PreviewSizeEnum, int> PreviewSizes { get; set; }
        string RAMCacheSizeMb { get; set; }
        List<string> RecentCatalogs { get; set; }
        double RightPanelWidth { get; set; }
        string SelectedDocumentGuid { get; set; }
        PreferredItemHeightEnum SelectedGalleryItemHeight { get; set; }
        ViewModesEnum SelectedViewMode { get; set; }
        string SelectedNodeId { get; set; }
        NavigationToViewRightPanelEnum SelectedRightPanelView { get; set; }
        RawJpgPairDisplayOptions SelectedRawJpgPairDisplayOption { get; set; }
        int SumPreviewSizeMb { get; set; }
        bool SuppressFullImageLoad { get; set; }
        bool IsFirstLaunch { get; set; }
        int LaunchNumber { get; set; }
        bool IsHistogramVisible { get; set; }
        int UpdateFolderContentTimeoutMilliseconds { get; set; }
        DateTime CurrentDate { get; set; }
        /// <summary>
        /// Getter only and nullable, unlike CurrentDate, so callers must handle null.
        /// </summary>
        DateTime? TodayDate { get; }
        bool IsNewOnboardingNeeded { get; set; }
        bool IsSurveySkipped { get; set; }
        bool IsSurveyCompleted { get; set; }

        bool Load();
        void Save();
        bool IsExist();
    }
}
