/*
 * Exposes application state through an IDAMStateSettings instance received by constructor
 * injection, and saves it when it changes. Most settable properties read straight from that
 * object. Their setters write the new value and call Save only when it differs from the stored
 * one, so each real change rewrites the whole settings file and repeating the same value costs
 * nothing. Getter-only properties pass values through and never save. Load should run before any
 * value is relied on, because until then the wrapped object holds only the defaults its own
 * constructor set.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Infrastructure.DataModels;
using Sydalin.DAM.Infrastructure.Enums;
using Unity;

namespace Sydalin.DAM.Core.Settings
{
    public class DAMSettings : IDAMSettings
    {
        /// <summary>
        /// Single backing store for every property here, so any other holder of the same instance
        /// sees these writes at once.
        /// </summary>
        private readonly IDAMStateSettings _settings;

        #region Specialized methods and properties implementation

        public PreferredItemHeightEnum SelectedGalleryItemHeight{
            get
            {
                return _settings.SelectedGalleryItemHeight;
            }
            set
            {
                // The equality check keeps Save from running when the value has not changed; the
                // setters below repeat the same check-then-save pattern.
                if (_settings.SelectedGalleryItemHeight != value)
                {
                    _settings.SelectedGalleryItemHeight = value;
                    _settings.Save();
                }
            }
        }

        public RawJpgPairDisplayOptions SelectedRawJpgPairDisplayOption
        {
            get
            {
                return _settings.SelectedRawJpgPairDisplayOption;
            }
            set
            {
                if (_settings.SelectedRawJpgPairDisplayOption != value)
                {
                    _settings.SelectedRawJpgPairDisplayOption = value;
                    _settings.Save();
                }
            }
        }

        public int UpdateFolderContentTimeoutMilliseconds
        {
            get
            {
                return _settings.UpdateFolderContentTimeoutMilliseconds;
            }
            set
            {
                if (_settings.UpdateFolderContentTimeoutMilliseconds != value)
                {
                    _settings.UpdateFolderContentTimeoutMilliseconds = value;
                    _settings.Save();
                }
            }
        }

        public virtual string SelectedDocumentGuid
        {
            get
            {
                return _settings.SelectedDocumentGuid;
            }
            set
            {
                if (_settings.SelectedDocumentGuid != value)
                {
                    _settings.SelectedDocumentGuid = value;
                    _settings.Save();
                }
            }
        }

        /// <summary>
        /// Idle or web state
        /// </summary> 
        public virtual string SelectedNodeId
        {
            get
            {
                return _settings.SelectedNodeId;
            }
            set
            {
                if (_settings.SelectedNodeId != value)
                {
                    _settings.SelectedNodeId = value;
                    _settings.Save();
                }
            }
        }

        /// <summary>
        /// Read-only here, so this class offers no way to change or save it; the same holds for the
        /// other getter-only properties below.
        /// </summary>
        public int MaxImportsCountToShow => _settings.MaxImportsCountToShow;

        public int MinIntervalBetweenImportsMinutes => _settings.MinIntervalBetweenImportsMinutes;

        public virtual NavigationToViewRightPanelEnum SelectedRightPanelView
        {
            get
            {
                return _settings.SelectedRightPanelView;
            }
            set
            {
                if (_settings.SelectedRightPanelView != value)
                {
                    _settings.SelectedRightPanelView = value;
                    _settings.Save();
                }
            }
        }

        public virtual ViewModesEnum SelectedViewMode
        {
            get
            {
                return _settings.SelectedViewMode;
            }
            set
            {
                if (_settings.SelectedViewMode != value)
                {
                    _settings.SelectedViewMode = value;
                    _settings.Save();
                }
            }
        }

        public string LastCatalogPath
        {
            get
            {
                // Maps to CatalogPath, not to the state object's own LastCatalogPath property,
                // which is read only as a fallback when settings are loaded.
                return _settings.CatalogPath;
            }
            set
            {
                if (_settings.CatalogPath != value)
                {
                    _settings.CatalogPath = value;
                    _settings.Save();
                }
            }
        }

        public BackupFrequencyEnum BackupFrequency
        {
            get
            {
                return _settings.BackupFrequency;
            }
            set
            {
                if (_settings.BackupFrequency != value)
                {
                    _settings.BackupFrequency = value;
                    _settings.Save();
                }
            }
        }

        public long MaxCacheBackupsSizeInBytes
        {
            get
            {
                return _settings.MaxCacheBackupsSizeInBytes;
            }
            set
            {
                if (_settings.MaxCacheBackupsSizeInBytes != value)
                {
                    _settings.MaxCacheBackupsSizeInBytes = value;
                    _settings.Save();
                }
            }
        }

        public int SumPreviewSizeMb => _settings.SumPreviewSizeMb;

        public string RAMCacheSizeMb => _settings.RAMCacheSizeMb;

        /// <summary>
        /// Returns the live proxy; PreviewContext reads its Original dictionary to pick preview
        /// sizes, so entries loaded from the file decide those sizes.
        /// </summary>
        public DictionaryProxy<PreviewSizeEnum, int> PreviewSizes => _settings.PreviewSizes;

        public DictionaryProxy<string, SortSettingsDataModel> NodesSortSettings => _settings.NodesSortSettings;

        /// <summary>
        /// Returns the stored list itself; to replace its contents and save them, use
        /// SetLastSearchResults.
        /// </summary>
        public List<RecentSearchDataModel> LastSearchResults => _settings.LastSearchResults;

        public bool SuppressFullImageLoad => _settings.SuppressFullImageLoad;
        
        public int PreviewQueueThreadsCount => _settings.PreviewQueueThreadsCount;

        public List<string> CatalogsHistory
        {
            get => _settings.RecentCatalogs;
            set
            {
                // For lists this compares references, so assigning the same list object after
                // editing it in place skips Save, while assigning a new list with equal contents
                // still saves.
                if (_settings.RecentCatalogs != value)
                {
                    _settings.RecentCatalogs = value;
                    _settings.Save();
                }
            }
        }

        public bool IsFirstLaunch
        {
            get => _settings.IsFirstLaunch;
            set
            {
                if (_settings.IsFirstLaunch != value)
                {
                    _settings.IsFirstLaunch = value;
                    _settings.Save();
                }
            }
        }

        public int LaunchNumber
        {
            get => _settings.LaunchNumber;
            set
            {
                if (_settings.LaunchNumber != value)
                {
                    _settings.LaunchNumber = value;
                    _settings.Save();
                }
            }
        }

        public bool IsHistogramVisible
        {
            get => _settings.IsHistogramVisible;
            set
            {
                if (_settings.IsHistogramVisible != value)
                {
                    _settings.IsHistogramVisible = value;
                    _settings.Save();
                }
            }
        }

        public DateTime CurrentDate
        {
            get => _settings.CurrentDate;
            set
            {
                // Changes only the in-memory value: no Save follows, and the state object marks
                // CurrentDate with XmlIgnore, so it would not reach the file anyway.
                if (_settings.CurrentDate != value)
                {
                    _settings.CurrentDate = value;
                }
            }
        }
        
        public bool IsNewOnboardingNeeded
        {
            get => _settings.IsNewOnboardingNeeded;
            set
            {
                if (_settings.IsNewOnboardingNeeded != value)
                {
                    _settings.IsNewOnboardingNeeded = value;
                    _settings.Save();
                }
            }
        }

        public bool IsSurveySkipped
        {
            get => _settings.IsSurveySkipped;
            set
            {
                if (_settings.IsSurveySkipped != value)
                {
                    _settings.IsSurveySkipped = value;
                    _settings.Save();
                }
            }
        }

        public bool IsSurveyCompleted
        {
            get => _settings.IsSurveyCompleted;
            set
            {
                if (_settings.IsSurveyCompleted != value)
                {
                    _settings.IsSurveyCompleted = value;
                    _settings.Save();
                }
            }
        }

        /// <summary>
        /// Stores the model under nodeId in the proxy's Original dictionary, replacing any earlier
        /// entry for that node, then saves.
        /// </summary>
        public void SaveSortSettings(string nodeId, SortSettingsDataModel dataModel)
        {
            _settings.NodesSortSettings.Original[nodeId] = dataModel;
            _settings.Save();
        }

        /// <summary>
        /// Copies the sequence into a new list, so later changes to the caller's collection do not
        /// reach the saved state; a null argument throws ArgumentNullException from the List
        /// constructor before anything is saved.
        /// </summary>
        public void SetLastSearchResults(IEnumerable<RecentSearchDataModel> searchResults)
        {
            _settings.LastSearchResults = new List<RecentSearchDataModel>(searchResults);
            _settings.Save();
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Unity resolves this constructor; the state object is kept as given, with no check and no
        /// load.
        /// </summary>
        [InjectionConstructor]
        public DAMSettings(IDAMStateSettings stateSettings)
        {
            _settings = stateSettings;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the file into the state object. When its Load returns false (the file-based class
        /// does so for a missing or unreadable file), the current in-memory values, normally the
        /// defaults, are written out. An unreadable file is therefore replaced by the defaults.
        /// </summary>
        public void Load()
        {
            if (!_settings.Load())
            {
                _settings.Save();
            }
        }

        /// <summary>
        /// Reports whether the settings file is present, without reading it.
        /// </summary>
        public bool IsExist()
        {
            return _settings.IsExist();
        }

        #endregion
    }
}
