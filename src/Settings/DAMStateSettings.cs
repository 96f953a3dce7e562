/*
 * Holds the application's saved state as public properties and writes the whole object to an XML
 * file with XmlSerializer. The parameterless constructor fills in defaults and is also what the
 * serializer calls when reading. The second constructor adds the directory and file paths that
 * Save, Load and IsExist work on. Load deserializes a separate instance and copies its values into
 * this one property by property, so a new property must be added both to the class and to that
 * copy method to survive a restart. Save and Load log exceptions as warnings and do not rethrow
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Common.Infrastructure.Common.Enum;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Infrastructure.DataModels;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Infrastructure.Interfaces;

namespace Sydalin.DAM.Core.Settings
{
    [Serializable]
    public class DAMStateSettings : IDAMStateSettings
    {
        /// <summary>
        /// Static, so Save calls from every instance in the process run one at a time; Load does
        /// not take this lock.
        /// </summary>
        private static object _lock = new object();
        #region fields

        /// <summary>
        /// Set only by the path-aware constructor; XmlSerializer skips private fields, so a
        /// deserialized instance has null paths.
        /// </summary>
        private readonly string _stateSettingsDirectory; 
        private readonly string _stateSettingsPath;

        #endregion

        #region Properties

        public string SelectedDocumentGuid { get; set; }

        /// <summary>
        /// Idle or web state
        /// </summary>
        public string SelectedNodeId { get; set; }

        public string LastCatalogPath { get; set; }

        public int MaxImportsCountToShow { get; set; }

        public int MinIntervalBetweenImportsMinutes { get; set; }

        public NavigationToViewRightPanelEnum SelectedRightPanelView { get; set; }

        public ViewModesEnum SelectedViewMode { get; set; }

        public double RightPanelWidth { get; set; }
        
        public string CatalogPath { get; set; }
            
        public string CachePollingInterval { get; set; }
            
        public string RAMCacheSizeMb { get; set; }
        
        public int SumPreviewSizeMb { get; set; }

        public DictionaryProxy<PreviewSizeEnum, int> PreviewSizes { get; set; }

        public DictionaryProxy<PreviewSizeEnum, string> PreviewCachePolicies { get; set; }

        public bool SuppressFullImageLoad { get; set; }
        
        public int PreviewQueueThreadsCount { get; set; }
        
        public PreferredItemHeightEnum SelectedGalleryItemHeight { get; set; }

        public RawJpgPairDisplayOptions SelectedRawJpgPairDisplayOption { get; set; }

        public List<string> RecentCatalogs { get; set; }

        public DictionaryProxy<string, SortSettingsDataModel> NodesSortSettings { get; set; }

        public List<RecentSearchDataModel> LastSearchResults { get; set; }

        public BackupFrequencyEnum BackupFrequency { get; set; }

        public long MaxCacheBackupsSizeInBytes { get; set; }

        public bool IsFirstLaunch { get; set; }

        public int LaunchNumber { get; set; }

        public bool IsHistogramVisible { get; set; }

        public int UpdateFolderContentTimeoutMilliseconds { get; set; }
        /// <summary>
        /// Serialized nullable date; Load turns a stored value into CurrentDate and then clears
        /// this property back to null.
        /// </summary>
        public DateTime? TodayDate { get; set; }

        /// <summary>
        /// Left out of the XML, so it is never written; the constructor and Load compute it again
        /// each time.
        /// </summary>
        [XmlIgnore]
        public DateTime CurrentDate { get; set; }
        public bool IsNewOnboardingNeeded { get; set; }
        public bool IsSurveySkipped { get; set; }
        public bool IsSurveyCompleted { get; set; }
        #endregion

        #region .ctor

        /// <summary>
        /// XmlSerializer calls this for each instance it reads, so properties missing from the XML
        /// keep these defaults.
        /// </summary>
        public DAMStateSettings()
        {
            SelectedDocumentGuid = string.Empty;
            SelectedNodeId = string.Empty;
            MaxImportsCountToShow = 10;
            UpdateFolderContentTimeoutMilliseconds = 15000;
            MinIntervalBetweenImportsMinutes = 60;
            SelectedViewMode = ViewModesEnum.ZuiView;
            SelectedRightPanelView = NavigationToViewRightPanelEnum.None;
            RightPanelWidth = 278;
            CatalogPath = string.Empty;
            // Stored as text; TimeSpan(0, 0, 15).ToString() gives "00:00:15".
            CachePollingInterval = new TimeSpan(0, 0, 15).ToString();
            RAMCacheSizeMb = "512";
            SumPreviewSizeMb = 1000;
            PreviewSizes = GetDefaultPreviewSizes();
            PreviewCachePolicies = GetDefaultPreviewCachePolicies();
            NodesSortSettings = new DictionaryProxy<string, SortSettingsDataModel>();
            LastSearchResults = new List<RecentSearchDataModel>();
            // 2048 × 1024² = 2,147,483,648 bytes; Math.Pow returns a double, which is cast to long
            // before the multiplication, so the product is computed as a long.
            MaxCacheBackupsSizeInBytes = 2048L * (long) Math.Pow(1024, 2);
            BackupFrequency = BackupFrequencyEnum.Monthly;

            SuppressFullImageLoad = false;
            // Half the logical processors, rounded down, with a floor of one: 8 gives 4, 3 gives
            // 1, and 1 gives 1.
            PreviewQueueThreadsCount = Environment.ProcessorCount > 1 ? Environment.ProcessorCount / 2 : 1;
            RecentCatalogs = new List<string>();
            SelectedGalleryItemHeight = PreferredItemHeightEnum.Medium;
            SelectedRawJpgPairDisplayOption = RawJpgPairDisplayOptions.None;
            IsFirstLaunch = true;
            LaunchNumber = 0;
            IsHistogramVisible = true;
            // TodayDate is still null at this point, so this always gives today's date.
            CurrentDate = TodayDate ?? DateTime.Today;
            IsNewOnboardingNeeded = true;
        }

        /// <summary>
        /// Runs the parameterless constructor first for the defaults, then records where the
        /// settings live; the provider passes through OrThrowIfNull before its methods are called.
        /// </summary>
        public DAMStateSettings(IDAMPathsProvider pathsProvider) : this()
        {
            pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
            _stateSettingsDirectory = pathsProvider.GetStateSettingsDirectoryPath();
            _stateSettingsPath = pathsProvider.GetStateSettingsFilePath();
        }

        #endregion
         
        #region methods

        /// <summary>
        /// Creates the settings directory when it is missing, then overwrites the file with the
        /// whole serialized object. Any failure, such as an IO error, is logged as a warning and
        /// not rethrown, so callers cannot tell whether the write worked.
        /// </summary>
        public virtual void Save()
        {
            lock (_lock)
            {
                try
                {
                    if (!Directory.Exists(_stateSettingsDirectory))
                        Directory.CreateDirectory(_stateSettingsDirectory);

                    using (StreamWriter stream = new StreamWriter(_stateSettingsPath))
                    {
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(DAMStateSettings));
                        serializer.Serialize(stream, this);
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning(ex);
                }
            }
        }

        /// <summary>
        /// Returns false when the file is missing or when reading or deserializing throws, after
        /// logging the exception; returns true only once the values are copied into this instance.
        /// </summary>
        public virtual bool Load()
        {
            if (!IsExist())
                return false;

            try
            {
                using (StreamReader StreamReader = new StreamReader(_stateSettingsPath))
                {
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(DAMStateSettings));
                    object data = serializer.Deserialize(StreamReader);

                    // The serializer builds a separate instance with null paths; copying its
                    // values over lets this instance keep its own paths.
                    Load(data as DAMStateSettings);

                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
            }

            return false;
        }

        /// <summary>
        /// File.Exists returns false for a null path, so an instance made with the parameterless
        /// constructor always reports false.
        /// </summary>
        public bool IsExist()
        {
            return File.Exists(_stateSettingsPath);
        }

        /// <summary>
        /// Copies each saved value from another settings object; LastCatalogPath itself is not
        /// copied and keeps whatever this instance already holds.
        /// </summary>
        protected void Load(IDAMStateSettings stateSettings)
        {
            SelectedDocumentGuid = stateSettings.SelectedDocumentGuid;
            SelectedNodeId = stateSettings.SelectedNodeId;
            MaxImportsCountToShow = stateSettings.MaxImportsCountToShow;
            MinIntervalBetweenImportsMinutes = stateSettings.MinIntervalBetweenImportsMinutes;
            SelectedViewMode = stateSettings.SelectedViewMode;
            SelectedRightPanelView = stateSettings.SelectedRightPanelView;
            RightPanelWidth = stateSettings.RightPanelWidth;
            // Prefers CatalogPath and falls back to LastCatalogPath: a file with an empty
            // CatalogPath and LastCatalogPath "cat/main" loads as "cat/main".
            CatalogPath = string.IsNullOrEmpty(stateSettings.CatalogPath) ? stateSettings.LastCatalogPath : stateSettings.CatalogPath;
            CachePollingInterval = stateSettings.CachePollingInterval;
            RAMCacheSizeMb = stateSettings.RAMCacheSizeMb;
            // These assign references, so the loaded object's proxies and lists become this
            // instance's own.
            PreviewSizes = stateSettings.PreviewSizes;
            PreviewCachePolicies = stateSettings.PreviewCachePolicies;
            NodesSortSettings = stateSettings.NodesSortSettings;
            LastSearchResults = stateSettings.LastSearchResults;
            MaxCacheBackupsSizeInBytes = stateSettings.MaxCacheBackupsSizeInBytes;
            BackupFrequency = stateSettings.BackupFrequency;
            SuppressFullImageLoad = stateSettings.SuppressFullImageLoad;
            PreviewQueueThreadsCount = stateSettings.PreviewQueueThreadsCount;
            SelectedGalleryItemHeight = stateSettings.SelectedGalleryItemHeight;
            SelectedRawJpgPairDisplayOption = stateSettings.SelectedRawJpgPairDisplayOption;
            RecentCatalogs = stateSettings.RecentCatalogs;
            SumPreviewSizeMb = stateSettings.SumPreviewSizeMb;
            IsFirstLaunch = stateSettings.IsFirstLaunch;
            LaunchNumber = stateSettings.LaunchNumber;
            IsHistogramVisible = stateSettings.IsHistogramVisible;
            UpdateFolderContentTimeoutMilliseconds = stateSettings.UpdateFolderContentTimeoutMilliseconds;
            TodayDate = null;
            // A stored TodayDate becomes CurrentDate, and with none stored CurrentDate is today's
            // date; TodayDate is cleared first, so it holds a value only if something sets it
            // again.
            CurrentDate = stateSettings.TodayDate ?? DateTime.Today;
            IsNewOnboardingNeeded = stateSettings.IsNewOnboardingNeeded;
            IsSurveySkipped = stateSettings.IsSurveySkipped;
            IsSurveyCompleted = stateSettings.IsSurveyCompleted;
        }

        /// <summary>
        /// Every preview type gets the same four-hour policy, stored as the text "04:00:00".
        /// </summary>
        protected DictionaryProxy<PreviewSizeEnum, string> GetDefaultPreviewCachePolicies()
        {
            return new DictionaryProxy<PreviewSizeEnum, string>(new Dictionary<PreviewSizeEnum, string>()
                                                                    {
                                                                        {PreviewSizeEnum.Tiny, new TimeSpan(4, 0, 0).ToString()},
                                                                        {PreviewSizeEnum.Small, new TimeSpan(4, 0, 0).ToString()},
                                                                        {PreviewSizeEnum.Medium, new TimeSpan(4, 0, 0).ToString()},
                                                                        {PreviewSizeEnum.Large, new TimeSpan(4, 0, 0).ToString()},
                                                                        {PreviewSizeEnum.Stripe, new TimeSpan(4, 0, 0).ToString()}
                                                                    });
        }

        /// <summary>
        /// Default sizes per preview type; PreviewContext returns these until a loaded file
        /// replaces the map, and uses 300 for any type left out of it.
        /// </summary>
        protected DictionaryProxy<PreviewSizeEnum, int> GetDefaultPreviewSizes()
        {
            return new DictionaryProxy<PreviewSizeEnum, int>(new Dictionary<PreviewSizeEnum, int>()
                                                                    {
                                                                        {PreviewSizeEnum.Tiny, 120},
                                                                        {PreviewSizeEnum.Small, 300},
                                                                        {PreviewSizeEnum.Medium, 600},
                                                                        {PreviewSizeEnum.Large, 900},
                                                                        {PreviewSizeEnum.Stripe, 150}
                                                                    });
        }

        #endregion
    }
}
