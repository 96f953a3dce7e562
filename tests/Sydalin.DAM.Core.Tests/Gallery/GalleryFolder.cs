/*
 * Builds a temporary folder of tiny JPEG files, each paired with an image model over a hand-made
 * catalog record, so tests can get image models without a real catalog. The constructor makes the
 * folder and its path model first, and every record Add creates points back at that path model.
 * Add writes the file, fills in the record and wraps it in a DAMImageModel that shares the
 * folder's fake database manager, event group and paths provider. Dispose deletes the folder and
 * everything in it, so each test that creates one should dispose it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Common.Core.Interfaces;
using Common.Core.Managers;
using DBCoreWinWrapper;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.Interfaces;

namespace Sydalin.DAM.Tests.Gallery
{
    /// <summary>
    /// A temp folder of small image files, each with the image model ImagesManager builds over its
    /// catalog record (DAMImageModel over a DBImageWrapper and the folder's path model).
    /// </summary>
    internal sealed class GalleryFolder : IDisposable
    {
        /// <summary>
        /// Each folder has its own fake database manager, and every model Add returns is built over
        /// this one instance.
        /// </summary>
        private readonly DBManagerFake _dbManager = new DBManagerFake(new DAMController(new TaskManager()));
        private readonly ImageModelEventsGroup _events = new ImageModelEventsGroup();
        private readonly FolderPathModel _folderPath;
        private readonly DAMPathsProvider _paths;
        /// <summary>
        /// Ids start at 1 and grow by one per Add, so the first image gets Id 1 and Guid "guid1",
        /// and the second gets Id 2 and "guid2".
        /// </summary>
        private long _nextId = 1;

        public GalleryFolder()
        {
            // A random name under the temp path keeps folders from separate tests apart.
            Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Folder);
            // The path record's Id 1 matches the PathId of 1 that Add gives every image record.
            _folderPath = new FolderPathModel(_dbManager, null, new DBPathWrapper { Id = 1, Path = new OSPath(Folder) }, null);
            _paths = new DAMPathsProvider(Folder);
            Settings = new DAMSettings(new DAMStateSettings(_paths));
        }

        public string Folder { get; }

        public DAMSettings Settings { get; }

        public IDAMImageModel Add(string fileName, DateTime captureTime, int rating = 0, long size = 0)
        {
            // The 4 by 4 bitmap is always saved as JPEG data, whatever extension the file name
            // has, so a ".CR2" or ".NEF" file here holds JPEG bytes. Saving over an existing name
            // replaces that file.
            using (var bitmap = new Bitmap(4, 4))
            {
                bitmap.Save(Path.Combine(Folder, fileName), ImageFormat.Jpeg);
            }

            // Width and Height match the 4 by 4 bitmap. The capture time is stored as Unix
            // seconds. DateTimeOffset reads an unspecified-kind DateTime as local time, so the
            // stored value depends on the machine's time zone.
            var record = new DBImageWrapper
            {
                Id = _nextId, Guid = "guid" + _nextId++, PathId = 1, FileName = fileName, FileSize = size, Width = 4, Height = 4,
                ExivAttributes = new DBExivImgAttribWrapper { DateTime = new DateTimeOffset(captureTime).ToUnixTimeSeconds() },
                UserAttributes = new DBUserImgAttribWrapper { Rating = rating }
            };
            // The model is built directly rather than through ImagesManager, so it isn't added to
            // any image cache.
            return new DAMImageModel(new ExifLoader(), record, _dbManager, null, null, _folderPath, _paths, _events);
        }

        public void Dispose()
        {
            // The delete is recursive, so it also removes any files a test added to the folder
            // later.
            Directory.Delete(Folder, true);
        }
    }
}
