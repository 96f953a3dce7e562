/*
 * Tests IgnorePathsProvider.IsPathAvailable with the open catalog set to
 * _folder/catalog/catalog.db. The cases are: the catalog's own folder and the application data
 * folder are ignored; hidden names and .tmp files are ignored; a locked folder hides everything
 * below it; and changing the catalog frees the old folder. Another catalog's PreviewCache is
 * ignored only after it holds cache_db.db and its parent has been validated.
 */
using System;
using System.IO;
using Sydalin.DAM.Core.Providers;
using Sydalin.DAM.Infrastructure.Interfaces;
using Xunit;

namespace Sydalin.DAM.Tests.FileSystem
{
    public class IgnorePathsProviderTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly IgnorePathsProvider _provider;

        public IgnorePathsProviderTests()
        {
            var catalogPaths = new DAMCatalogPathsProvider();
            catalogPaths.SetCatalogFilePath(Path.Combine(_folder, "catalog", "catalog.db"));
            _provider = new IgnorePathsProvider(catalogPaths);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void PhotosAreAvailableButTheOpenCatalogsOwnFolderAndSystemFoldersAreNot()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            Assert.True(_provider.IsPathAvailable(Path.Combine(_folder, "photos", "a.jpg")));
            // Anything under the open catalog's folder is ignored, whether or not it exists.
            Assert.False(_provider.IsPathAvailable(Path.Combine(_folder, "catalog", "PreviewCache", "ab", "x.jpg")));
            Assert.False(_provider.IsPathAvailable(Path.Combine(appData, "x", "a.jpg")));
        }

        [Fact]
        public void HiddenNamesAndTemporaryFilesAreIgnored()
        {
            Assert.False(_provider.IsPathAvailable(Path.Combine(_folder, "folder", ".git")));
            // The temporary-file check ignores case.
            Assert.False(_provider.IsPathAvailable(Path.Combine(_folder, "a.JPG.TMP")));
        }

        [Fact]
        public void ALockedFolderHidesEverythingBelowItUntilUnlocked()
        {
            var locked = Path.Combine(_folder, "import");
            var file = Path.Combine(locked, "sub", "a.jpg");

            // The same folder is locked twice but unlocked once, and the test expects it to be
            // free afterwards.
            _provider.LockPaths(new[] { locked, locked });
            Assert.False(_provider.IsPathAvailable(file));
            Assert.True(_provider.IsPathAvailable(Path.Combine(_folder, "other.jpg")));
            _provider.UnlockPaths(new[] { locked });
            Assert.True(_provider.IsPathAvailable(file));
        }

        [Fact]
        public void ChangingCatalogFreesTheOldFolderAndAnotherCatalogsPreviewsAreIgnoredOnceSeen()
        {
            var other = Directory.CreateDirectory(Path.Combine(_folder, "other"));
            var previews = Directory.CreateDirectory(Path.Combine(other.FullName, "PreviewCache")).FullName;
            var preview = Path.Combine(previews, "ab", "x.jpg");

            _provider.UpdateIgnorePathsByCatalogPath(Path.Combine(_folder, "new", "catalog.db"));
            // At this point PreviewCache has no cache_db.db, so validation leaves its files
            // available.
            _provider.ValidateDirectoryForSydalinCatalog(other);
            Assert.True(_provider.IsPathAvailable(Path.Combine(_folder, "catalog", "a.jpg")));
            // The new catalog's folder is ignored even though it was never created on disk.
            Assert.False(_provider.IsPathAvailable(Path.Combine(_folder, "new", "a.jpg")));
            Assert.True(_provider.IsPathAvailable(preview));

            File.WriteAllText(Path.Combine(previews, "cache_db.db"), "");
            _provider.ValidateDirectoryForSydalinCatalog(other);
            // Once cache_db.db exists and validation runs again, the previews are ignored, but the
            // rest of that folder stays available.
            Assert.False(_provider.IsPathAvailable(preview));
            Assert.True(_provider.IsPathAvailable(Path.Combine(other.FullName, "a.jpg")));
        }
    }
}
