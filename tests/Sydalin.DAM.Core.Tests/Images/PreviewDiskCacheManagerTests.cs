/*
 * Writes a preview through PreviewDiskCacheManager and reads it back from disk. The manager runs
 * over DBManagerFake, a TaskManager and a temporary GalleryFolder, and finds the preview folder
 * through a DAMCatalogPathsProvider. The write runs through the task manager, so the test polls
 * for the finished file before reading it. A preview with no bytes is queued as well, and reading
 * it back is expected to give null.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Images.Base;
using Common.Core.Managers;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Infrastructure.Interfaces;
using Sydalin.DAM.Tests.Catalog;
using Sydalin.DAM.Tests.Gallery;
using Xunit;

namespace Sydalin.DAM.Tests.Images
{
    /// <summary>
    /// Previews on disk with DBManagerFake: the write and read of a preview file. The
    /// removal of the oldest previews is not reachable, as the fake reports no preview records.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public sealed class PreviewDiskCacheManagerTests
    {
        [Fact]
        public void APreviewIsWrittenUnderTheCatalogsPreviewCacheAndReadBack()
        {
            var tasks = new TaskManager();
            using (var folder = new GalleryFolder())
            {
                var catalogPaths = new DAMCatalogPathsProvider();
                // The catalog folder that TryGetCurrentCatalogFolderPath returns below comes from
                // this file path, so the previews go inside the temporary folder.
                catalogPaths.SetCatalogFilePath(Path.Combine(folder.Folder, "catalog.db"));
                var manager = new PreviewDiskCacheManager(new DBManagerFake(new DAMController(tasks)), tasks, folder.Settings,
                    catalogPaths, new PreviewContext(folder.Settings));
                catalogPaths.TryGetCurrentCatalogFolderPath(out var catalogFolder);
                // The id and its file path are both built by PreviewNameGenerator. The same values
                // are then handed to AddImage and to the reads.
                var id = PreviewNameGenerator.GetCachePreviewId("5e-a1-77", 256, "h1");
                var file = PreviewNameGenerator.GetPreviewFilePathById(catalogFolder, id);
                var preview = new JpegPreview();

                manager.AddImage(preview, file, id, "5e-a1-77", PreviewSizeEnum.Small, PriorityEnum.Medium);
                // This preview has no bytes and gets its own file and id ("x" appended), so it
                // cannot touch the first preview.
                manager.AddImage(new JpegPreview(empty: true), file + "x", id + "x", "5e-a1-77", PreviewSizeEnum.Small, PriorityEnum.Medium);

                // The wait lasts up to 5000 ms. It checks the file's length as well as its
                // existence, so a file that is only partly written does not pass.
                Assert.True(SpinWait.SpinUntil(() => File.Exists(file) && new FileInfo(file).Length == preview.GetBytes().Length, 5000));
                Assert.Equal(preview.GetBytes(), manager.GetPreviewFromDiskCacheAsync(file, id).Result);
                // Reading back the empty preview is expected to give null, not an empty array.
                Assert.Null(manager.GetPreviewFromDiskCacheAsync(file + "x", id + "x").Result);
            }

            // Stops the TaskManager created at the start, after the folder has been removed.
            tasks.Stop();
        }

        /// <summary>
        /// A preview image over fixed bytes. By default the bytes are an 8×8 bitmap encoded as JPEG
        /// once in the constructor. With empty set to true they are a zero-length array.
        /// </summary>
        private sealed class JpegPreview : IPreviewImage
        {
            private readonly byte[] _bytes = new byte[0];

            public JpegPreview(bool empty = false)
            {
                if (!empty)
                {
                    using (var bitmap = new Bitmap(8, 8))
                    using (var stream = new MemoryStream())
                    {
                        bitmap.Save(stream, ImageFormat.Jpeg);
                        // The encoded bytes are copied out of the stream before both the stream
                        // and the bitmap are disposed.
                        _bytes = stream.ToArray();
                    }
                }
            }

            public bool IsDisposed => false;

            public byte[] GetBytes() => _bytes;

            public Task UpdateColorContextAsync() => Task.CompletedTask;

            public void Dispose()
            {
            }
        }
    }
}
