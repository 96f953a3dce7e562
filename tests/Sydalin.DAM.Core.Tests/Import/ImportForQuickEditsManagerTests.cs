/*
 * Opens images that sit outside any catalog folder, for a quick edit, through
 * ImportForQuickEditsManager.AddImagesWithoutFolderAsync. Newly opened models are announced
 * through ImagesWithoutFolderAdded and placed in DAMStorage's image cache. A
 * FileSystemWatcherEventsManager then follows their files on disk. The manager, watcher and
 * storage all come from the open catalog's container, so they share one cache. Renames and
 * deletions are handled by the watcher asynchronously, so those tests poll with WaitUntil.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Tests.Catalog;
using Unity;
using Xunit;

namespace Sydalin.DAM.Tests.Import
{
    /// <summary>
    /// Images opened outside the catalog for a quick edit, through ImportForQuickEditsManager and
    /// the file watcher as the example's registrations build them, over the catalog database.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public sealed class ImportForQuickEditsManagerTests : IDisposable
    {
        private readonly OpenedCatalog _catalog = new OpenedCatalog();
        private readonly ImportForQuickEditsManager _manager;
        private readonly FileSystemWatcherEventsManager _watcher;
        private readonly DAMStorage _storage;

        public ImportForQuickEditsManagerTests()
        {
            // Resolved as the open catalog has it: it watches the files of images opened outside the catalog.
            _manager = _catalog.Container.Resolve<ImportForQuickEditsManager>();
            // The watcher comes from the same container, so it acts on the images the manager
            // above opens.
            _watcher = _catalog.Container.Resolve<FileSystemWatcherEventsManager>();
            _storage = _catalog.Container.Resolve<DAMStorage>();
        }

        public void Dispose()
        {
            // The watcher is stopped before the catalog is disposed.
            _watcher.Stop();
            _catalog.Dispose();
        }

        [Fact]
        public async Task OpenedImagesAreAnnouncedForWatchingOnceAndAFailedDocumentOrASmallImageIsNotOpened()
        {
            var image = Write("a.jpg");
            var small = Path.Combine(_catalog.Folder, "small.jpg");
            // This image has a 256-pixel side and is expected to be refused. The 260×260 images
            // from Write are opened.
            TestJpeg.Write(small, 256, 300, "2021:03:07 12:00:00");
            var document = Path.Combine(_catalog.Folder, "edit.sydalin");
            // A file with the .sydalin extension holding plain text is expected not to open.
            File.WriteAllText(document, "a document that did not unpack");
            var watched = new List<IDAMImageModel>();
            // Collects every model the event announces. The second call below must add nothing to
            // this list.
            _manager.ImagesWithoutFolderAdded += x => watched.AddRange(x);

            var opened = await _manager.AddImagesWithoutFolderAsync(new List<string> { image, small, document });
            var openedAgain = await _manager.AddImagesWithoutFolderAsync(new List<string> { image });

            var model = Assert.Single(opened);
            Assert.Equal(image, model.GetImagePath());
            Assert.True(model.IsOpened);
            // Opening the same path again returns the model already opened, not a new one.
            Assert.Equal(opened, openedAgain);
            Assert.Equal(opened, watched);
            // The refused small image must not be left in the cache either.
            Assert.False(_storage.ImageCache.TryGetImageByFileInfo(new FileInfo(small), out _));
        }

        [Fact]
        public async Task CopiesOfOneImageMadeInTheSameSecondAreDistinctImages()
        {
            var original = Write("a.jpg");
            var copies = new List<string> { original };
            foreach (var name in new[] { "b.jpg", "c.jpg" })
            {
                copies.Add(Path.Combine(_catalog.Folder, name));
                File.Copy(original, copies.Last());
                // Each copy is given the original's creation time, so all three share identical
                // content and the same second.
                File.SetCreationTimeUtc(copies.Last(), File.GetCreationTimeUtc(original));
            }

            var opened = await _manager.AddImagesWithoutFolderAsync(copies);

            Assert.Equal(copies, opened.Select(x => x.GetImagePath()));
            // Each of the three files still gets its own Guid.
            Assert.Equal(3, opened.Select(x => x.Guid).Distinct().Count());
        }

        [Fact]
        public async Task AWatchedImageRenamedOnDiskKeepsItsModelAndLeavesTheCatalogWhenDeleted()
        {
            var image = (await _manager.AddImagesWithoutFolderAsync(new List<string> { Write("a.jpg") })).Single();
            var renamed = Path.Combine(_catalog.Folder, "b.jpg");

            // The rename goes through libc directly. It returns 0 on success.
            Assert.Equal(0, rename(image.GetImagePath(), renamed));
            // The record is renamed first and the cache re-keyed after it.
            WaitUntil(() => image.GetImagePath() == renamed && _storage.ImageCache.TryGetImageByFileInfo(new FileInfo(renamed), out _));

            _storage.ImageCache.TryGetImageByFileInfo(new FileInfo(renamed), out var found);
            Assert.Same(image, found);
            // Opening the renamed path again returns the same model instance.
            Assert.Same(image, (await _manager.AddImagesWithoutFolderAsync(new List<string> { renamed })).Single());

            File.Delete(renamed);
            // Deleting the file is expected to drop the model from the cache, looked up by its
            // Guid.
            WaitUntil(() => !_storage.ImageCache.TryGetImageModelByGuid(image.Guid, out _));
        }

        /// <summary>
        /// A rename as a file manager does it: Mono's File.Move links and unlinks.
        /// </summary>
        [DllImport("libc", SetLastError = true)]
        private static extern int rename(string oldPath, string newPath);

        /// <summary>
        /// Writes a 260×260 JPEG with an EXIF capture date, which is large enough to be opened, and
        /// returns its full path.
        /// </summary>
        private string Write(string name)
        {
            var path = Path.Combine(_catalog.Folder, name);
            TestJpeg.Write(path, 260, 260, "2021:03:07 12:00:00");
            return path;
        }

        /// <summary>
        /// Polls every 20 ms for up to 10 seconds. It then asserts the condition once more, so a
        /// timeout fails the test.
        /// </summary>
        private static void WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(20);
            }

            Assert.True(condition());
        }
    }
}
