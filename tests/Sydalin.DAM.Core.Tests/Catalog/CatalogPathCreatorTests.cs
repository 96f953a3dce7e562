/*
 * Tests how CatalogPathCreator picks the catalog file path: from a given folder, from the saved
 * LastCatalogPath, from the default place, or through the not-found dialog. LastCatalogPath lives
 * in process-wide settings, so the class runs in the shared collection, saves it in the
 * constructor and restores it in Dispose. The Dialog class records each path it is shown and
 * writes its Choice into LastCatalogPath, acting as the user's pick.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Settings.Trace;
using Sydalin.DAM.Core.Logics;
using Sydalin.DAM.Infrastructure.Interfaces;
using Xunit;

namespace Sydalin.DAM.Tests.Catalog
{
    /// <summary>
    /// Puts this class in the same one-at-a-time collection as every other class that touches the
    /// shared settings.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public class CatalogPathCreatorTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dam-path-" + Path.GetRandomFileName());
        private readonly DAMPathsProvider _paths;
        private readonly DebugSettingsProvider _debug = new DebugSettingsProvider();
        private readonly Dialog _dialog = new Dialog();
        private readonly string _lastCatalogPath;

        public CatalogPathCreatorTests()
        {
            // The data folder sits under _folder, so the default catalog place is removed along
            // with it in Dispose.
            _paths = new DAMPathsProvider(Path.Combine(_folder, "data"));
            _lastCatalogPath = SharedDamState.Settings().LastCatalogPath;
        }

        public void Dispose()
        {
            SharedDamState.Settings().LastCatalogPath = _lastCatalogPath;
            // The third test expects _folder never to be created, so the delete is guarded.
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public async Task GivenFolderIsCreatedAndRememberedAsTheCatalogPlace()
        {
            // Two levels that do not exist yet; the creator is expected to create both.
            var folder = Path.Combine(_folder, "mine", "photos");

            var path = await new CatalogPathCreator(_paths, _debug, _dialog, folder).CreateAsync();

            Assert.Equal(_paths.CreateDefaultDBCatalogFilePath(folder), path);
            Assert.True(Directory.Exists(folder));
            Assert.Equal(path, SharedDamState.Settings().LastCatalogPath);
            // An explicit folder never brings up the dialog.
            Assert.Empty(_dialog.Shown);
        }

        [Fact]
        public async Task WithoutFolderTheSavedCatalogOrTheDefaultPlaceIsUsed()
        {
            var creator = new CatalogPathCreator(_paths, _debug, _dialog);
            var saved = Path.Combine(_folder, "Saved.db");
            Directory.CreateDirectory(_folder);
            File.WriteAllText(saved, "");
            SharedDamState.Settings().LastCatalogPath = saved;
            // A saved path whose file exists is returned as it is.
            Assert.Equal(saved, await creator.CreateAsync());

            SharedDamState.Settings().LastCatalogPath = string.Empty;
            var first = await creator.CreateAsync();
            // With nothing saved, the default path is returned and its directory created. Unlike
            // the explicit folder case, it is not written back to LastCatalogPath.
            Assert.Equal(_paths.CreateDefaultDBCatalogFilePath(null), first);
            Assert.True(Directory.Exists(Path.GetDirectoryName(first)));
            Assert.Equal(string.Empty, SharedDamState.Settings().LastCatalogPath);
            Assert.Empty(_dialog.Shown);
        }

        [Fact]
        public async Task MissingSavedCatalogOrDebugSettingAsksTheUserAndTakesTheirChoice()
        {
            var missing = Path.Combine(_folder, "Gone.db");
            var chosen = Path.Combine(_folder, "Chosen.db");
            _dialog.Choice = chosen;
            SharedDamState.Settings().LastCatalogPath = missing;
            var creator = new CatalogPathCreator(_paths, _debug, _dialog, _folder);
            // No folder and a saved file that is missing: the dialog is shown the missing path,
            // and the result is what the dialog left in LastCatalogPath.
            Assert.Equal(chosen, await new CatalogPathCreator(_paths, _debug, _dialog).CreateAsync());

            // With the debug alert on, even a creator that was given a folder shows the dialog,
            // this time with "Debug Mode", and returns the choice whether or not that file exists.
            _debug.GetSettings().GlobalSettings.ShowCatalogNotFoundAlert = true;
            _dialog.Choice = missing;
            Assert.Equal(missing, await creator.CreateAsync());

            Assert.Equal(new[] { missing, "Debug Mode" }, _dialog.Shown);
            // The folder passed to the creator is not created on the dialog path.
            Assert.False(Directory.Exists(_folder));
        }

        private sealed class Dialog : ICatalogDialog
        {
            public string Choice { get; set; }

            public List<string> Shown { get; } = new List<string>();

            /// <summary>
            /// Sets LastCatalogPath rather than returning a value; the tests expect CreateAsync to
            /// read its result back from there.
            /// </summary>
            public Task ShowCatalogNotFoundDialogAsync(string catalogPath)
            {
                Shown.Add(catalogPath);
                SharedDamState.Settings().LastCatalogPath = Choice;
                return Task.CompletedTask;
            }
        }
    }
}
