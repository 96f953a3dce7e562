/*
 * Moving an image onto a file name already taken in the destination folder: MoveImageCommand moves
 * the file, the model takes the new name, and ImagesManager.ChangeImagesFolder points it at the
 * destination folder model. The test then checks the image cache lookups by file and by folder id,
 * and reopens the database to see what was stored. Each test instance opens its own catalog and
 * disposes it afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Core.Interfaces;
using Sydalin.DAM.Core.FileSystem.Commands;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Tests.Catalog;
using Unity;
using Xunit;

namespace Sydalin.DAM.Tests.Images
{
    /// <summary>
    /// Moving images to another folder as the folder tree's drop does it (FolderNodeModel itself
    /// needs WPF): the file move, then the image pointed at its new folder through ImagesManager,
    /// over the catalog database.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public sealed class MovedImagesTests : System.IDisposable
    {
        private readonly OpenedCatalog _catalog = new OpenedCatalog();

        public void Dispose()
        {
            _catalog.Dispose();
        }

        [Fact]
        public void AnImageRenamedOnANameClashIsFoundUnderItsNewNameAndFolderAfterAReopen()
        {
            var image = _catalog.AddImage("src/a.jpg");
            // A JPEG already sits at the destination name, so the move has to land on a different
            // name.
            var taken = _catalog.WriteJpeg("dest/a.jpg", 40, 30);
            var destination = _catalog.PathModel(Path.GetDirectoryName(taken));

            using (var command = new MoveImageCommand(_catalog.Container.Resolve<IIgnorePathsProvider>(), _catalog.Container.Resolve<ITaskManager>(),
                image.GetImagePath(), taken))
            {
                // Execute returns the path the file actually landed on, and only its file name
                // goes into the database image. This must happen before the folder change so the
                // model carries the name that avoids the clash.
                image.DBImage.FileName = Path.GetFileName(command.Execute());
            }

            _catalog.Images.ChangeImagesFolder(new List<IDAMImageModel> { image }, destination);

            // The name the move is expected to choose is the old name with " (1)" appended before
            // the extension.
            var moved = Path.Combine(Path.GetDirectoryName(taken), "a (1).jpg");
            Assert.Equal(moved, image.GetImagePath());
            var cache = _catalog.Container.Resolve<DAMStorage>().ImageCache;
            // Both cache lookups must return this same model: by the new file and by the
            // destination folder's id.
            Assert.True(cache.TryGetImageByFileInfo(new FileInfo(moved), out var found) && found == image);
            Assert.True(cache.TryGetImagesByPathId(destination.Id, out var inDestination) && inDestination.Contains(image));
            // Reopen reads the database afresh, so the name and folder are checked as they were
            // stored, not as they are held in memory.
            using (var reopened = _catalog.Reopen())
            {
                var record = reopened.GetImages().Single(x => x.Id == image.Id);
                Assert.Equal(("a (1).jpg", destination.Id), (record.FileName, record.PathId));
            }
        }
    }
}
