/*
 * Checks that settings saved to a new data folder before start-up are read by
 * Program.LoadSettings, so that a later change is stored alongside them instead of replacing them.
 */
using System;
using System.IO;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Example;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Infrastructure.Interfaces;
using Unity;
using Xunit;

namespace Sydalin.DAM.Tests.Settings
{
    /// <summary>
    /// The settings the example reads at start from its data folder, through its registrations.
    /// </summary>
    public sealed class SettingsAtStartTests : IDisposable
    {
        /// <summary>
        /// A random name under the temp folder gives each test instance its own data folder, which
        /// may never get created.
        /// </summary>
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            if (Directory.Exists(_dataFolder))
            {
                Directory.Delete(_dataFolder, true);
            }
        }

        [Fact]
        public void SavedSettingsAreReadAtStartSoTheFirstSaveKeepsThem()
        {
            var paths = new DAMPathsProvider(_dataFolder);
            // Seeds the folder before registration, so start-up finds values already saved.
            new DAMStateSettings(paths) { LaunchNumber = 7, SelectedGalleryItemHeight = PreferredItemHeightEnum.Large }.Save();
            var container = new UnityContainer();
            Program.Register(container, _dataFolder);

            var settings = Program.LoadSettings(container);
            // No Save follows, so the assertions expect this assignment alone to write the
            // settings.
            settings.LastCatalogPath = "/photos/Catalog.db";

            // New objects over the same paths read what is on disk, not the loaded instance.
            var saved = new DAMSettings(new DAMStateSettings(paths));
            saved.Load();
            Assert.Equal(7, saved.LaunchNumber);
            Assert.Equal(PreferredItemHeightEnum.Large, saved.SelectedGalleryItemHeight);
            Assert.Equal("/photos/Catalog.db", saved.LastCatalogPath);
        }
    }
}
