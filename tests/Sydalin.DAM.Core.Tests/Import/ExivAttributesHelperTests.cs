/*
 * Checks ExivAttributesHelper.GetImageMetadataDTO against JPEGs written by TestJpeg into a
 * temporary folder for each test instance, which is deleted on Dispose. With EXIF present, the
 * capture date and the orientation-adjusted size are read. Without an EXIF date, the file's own
 * time and the stored size are used. A file that is not an image gives null.
 */
using System;
using System.IO;
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Sydalin.DAM.Core.Converters;
using Xunit;

namespace Sydalin.DAM.Tests.Import
{
    public class ExivAttributesHelperTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ImportReadsCaptureDateAndTurnedSizeFromExif()
        {
            var path = Path.Combine(_folder, "a.jpg");
            // Orientation 6 is the EXIF value for a picture turned 90 degrees, so a 60×40 file is
            // expected to be reported as 40 wide and 60 high.
            TestJpeg.Write(path, 60, 40, "2021:03:07 10:20:30", 6);

            var metadata = ExivAttributesHelper.GetImageMetadataDTO(new ExifLoader(), new FileInfo(path));

            // The expected value converts the EXIF wall-clock time with no zone attached, the same
            // way the helper is expected to.
            Assert.Equal(DateTimeHelper.GetUnixTimeSeconds(new DateTime(2021, 3, 7, 10, 20, 30)), metadata.Attributes.DateTime);
            Assert.Equal(40, metadata.Width);
            Assert.Equal(60, metadata.Height);
            Assert.Equal(path, metadata.FileInfo.FullName);
        }

        [Fact]
        public void WithoutExifTheFileDateIsStoredAsWrittenWithTheStoredSizeAndUnreadableFilesGiveNoMetadata()
        {
            var path = Path.Combine(_folder, "plain.jpg");
            TestJpeg.Write(path, 8, 6);
            // Mono reads a file's creation time from its last write time.
            var taken = new DateTime(2020, 6, 1, 5, 0, 0);
            File.SetCreationTime(path, taken);
            File.SetLastWriteTime(path, taken);
            var broken = Path.Combine(_folder, "broken.jpg");
            // This file has a .jpg name but contains plain text.
            File.WriteAllText(broken, "not an image");
            var fileInfo = new FileInfo(path);

            var metadata = ExivAttributesHelper.GetImageMetadataDTO(new ExifLoader(), fileInfo);

            // Read back as written, as an EXIF time is, whatever the machine's time zone.
            Assert.Equal(taken, DateTimeOffset.FromUnixTimeSeconds(metadata.Attributes.DateTime).DateTime);
            // TestJpeg still writes an EXIF block here, with orientation 1 and no date, so the 8×6
            // size is kept unturned.
            Assert.Equal((8, 6), (metadata.Width, metadata.Height));
            // For an unreadable file the helper returns null rather than throwing.
            Assert.Null(ExivAttributesHelper.GetImageMetadataDTO(new ExifLoader(), new FileInfo(broken)));
        }
    }
}
