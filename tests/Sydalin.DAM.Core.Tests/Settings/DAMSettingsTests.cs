/*
 * Checks that DAMSettings persists through DAMStateSettings into a random temporary data folder
 * per test instance. LoadSettings builds new objects and loads them on every call, acting like the
 * next launch of the program. The tests cover values read back after a save, defaults and a
 * rewritten file after a missing or corrupt file, and the fallback to a stored last catalog path.
 * Dispose removes the folder only if loading created it.
 */
using System;
using System.ComponentModel;
using System.IO;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.DataModels;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Infrastructure.Interfaces;
using Xunit;

namespace Sydalin.DAM.Tests.Settings
{
    public class DAMSettingsTests : IDisposable
    {
        /// <summary>
        /// Only the path is chosen here; the folder is created later, if at all, by the settings
        /// code.
        /// </summary>
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly DAMPathsProvider _paths;

        public DAMSettingsTests()
        {
            _paths = new DAMPathsProvider(_dataFolder);
        }

        public void Dispose()
        {
            if (Directory.Exists(_dataFolder))
            {
                Directory.Delete(_dataFolder, true);
            }
        }

        private DAMSettings LoadSettings()
        {
            // New objects on each call mean nothing carries over in memory, so every value is read
            // from the file.
            var settings = new DAMSettings(new DAMStateSettings(_paths));
            settings.Load();
            return settings;
        }

        [Fact]
        public void ChangedSettingsAreReadBackByTheNextLaunch()
        {
            var settings = LoadSettings();
            settings.SelectedRawJpgPairDisplayOption = RawJpgPairDisplayOptions.RawOnly;
            settings.LastCatalogPath = "/photos/catalog.db";
            settings.MaxCacheBackupsSizeInBytes = 12345;
            settings.SaveSortSettings("folder-1", new SortSettingsDataModel(SortTypeEnum.ByName, ListSortDirection.Descending));
            // The stored header is checked on reload below; the other values are passed through as
            // they are.
            settings.SetLastSearchResults(new[] { new RecentSearchDataModel(SearchType.Month, "45000", "May 2023") });

            var reloaded = LoadSettings();

            Assert.Equal(RawJpgPairDisplayOptions.RawOnly, reloaded.SelectedRawJpgPairDisplayOption);
            Assert.Equal("/photos/catalog.db", reloaded.LastCatalogPath);
            Assert.Equal(12345, reloaded.MaxCacheBackupsSizeInBytes);
            var sort = reloaded.NodesSortSettings.Original["folder-1"];
            Assert.Equal(SortTypeEnum.ByName, sort.SortType);
            Assert.Equal(ListSortDirection.Descending, sort.SortDirection);
            Assert.Equal("May 2023", Assert.Single(reloaded.LastSearchResults).Header);
            // The Medium preview size was never set in this test, so the default of 600 must
            // survive the save and reload.
            Assert.Equal(600, reloaded.PreviewSizes.Original[PreviewSizeEnum.Medium]);
        }

        [Fact]
        public void AMissingOrCorruptFileGivesTheDefaultsAndIsWrittenAfresh()
        {
            var path = _paths.GetStateSettingsFilePath();
            var fresh = LoadSettings();
            // Loading with no file present writes one.
            Assert.True(File.Exists(path));
            Assert.Equal(BackupFrequencyEnum.Monthly, fresh.BackupFrequency);
            // The default cache backups limit is 2 GiB, which is 2,147,483,648 bytes.
            Assert.Equal(2048L * 1024 * 1024, fresh.MaxCacheBackupsSizeInBytes);

            // The XML is cut off mid-tag, so it cannot be parsed.
            File.WriteAllText(path, "<DAMStateSettings><LaunchNumber>7</Launch");
            var afterCorruption = LoadSettings();

            // The corrupt file gives a launch number of 0. A later load then succeeds, which shows
            // the file was written again.
            Assert.Equal(0, afterCorruption.LaunchNumber);
            Assert.True(new DAMStateSettings(_paths).Load());
        }

        [Fact]
        public void AStoredLastCatalogPathIsUsedWhenNoCatalogPathWasSaved()
        {
            // CatalogPath is saved as empty and LastCatalogPath as set, so DAMSettings is expected
            // to report the stored last path.
            var stored = new DAMStateSettings(_paths) { CatalogPath = string.Empty, LastCatalogPath = "/old/catalog.db" };
            stored.Save();

            Assert.Equal("/old/catalog.db", LoadSettings().LastCatalogPath);
        }
    }
}
