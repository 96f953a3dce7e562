/*
 * Builds a settings object that holds fixed defaults in memory and never touches storage. Load
 * reports success without reading anything, and Save discards changes.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Search.Interfaces;
using Sydalin.DAM.Core.Services.Import;
using Sydalin.DAM.Infrastructure.DataModels;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Settings
{
    [Serializable]
    public class DAMStateSettingsDummy : DAMStateSettings
    {
        public DAMStateSettingsDummy()
        {
            SelectedDocumentGuid = string.Empty;
            SelectedNodeId = string.Empty;
            MaxImportsCountToShow = 10;
            MinIntervalBetweenImportsMinutes = 60;
            SelectedViewMode = ViewModesEnum.Grid;
            SelectedRightPanelView = NavigationToViewRightPanelEnum.Filter;
            RightPanelWidth = 278d;
            CatalogPath = string.Empty;
            // This is a string, not a TimeSpan. In hours:minutes:seconds form it means four hours.
            CachePollingInterval = "04:00:00";
            RAMCacheSizeMb = "512";
            SumPreviewSizeMb = 1000;
            PreviewSizes = GetDefaultPreviewSizes();
            PreviewCachePolicies = GetDefaultPreviewCachePolicies();

            NodesSortSettings = new DictionaryProxy<string, SortSettingsDataModel>();
            LastSearchResults = new List<Core.DataModels.Search.RecentSearchDataModel>();
            // 2147483648 bytes is 2 × 1024³, or 2 GiB.
            MaxCacheBackupsSizeInBytes = 2147483648L;
            BackupFrequency = BackupFrequencyEnum.Weekly;
            SuppressFullImageLoad = false;
            // Half the logical processors are used, with at least one. For example, 8 processors
            // give 4, 3 give 1 (integer division), and 1 gives 1.
            PreviewQueueThreadsCount = (Environment.ProcessorCount > 1 ? Environment.ProcessorCount / 2 : 1);
            RecentCatalogs = new List<string>();
            SelectedGalleryItemHeight = PreferredItemHeightEnum.Medium;
            SelectedRawJpgPairDisplayOption = RawJpgPairDisplayOptions.ShowAll;

            // These values make the dummy look like an existing install, not a first run.
            IsFirstLaunch = false;

            LaunchNumber = 1;
        }

        public override bool Load()
        {
            return true;
        }

        public override void Save()
        {
        }
    }
}
