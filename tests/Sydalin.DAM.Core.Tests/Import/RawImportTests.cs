using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.Helpers;
using Xunit;

namespace Sydalin.DAM.Tests.Import
{
    /// <summary>
    /// A camera RAW file (TIFF-based, as DNG, NEF, CR2 and ARW are) is read for import with its
    /// size and capture date.
    /// </summary>
    public sealed class RawImportTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ARawFileIsImportedWithItsSizeAndExifDate()
        {
            var raw = Path.Combine(_folder, "IMG_0001.dng");
            WriteRaw(raw, 4000, 3000, "2024:05:01 12:00:00");

            var metadata = ExivAttributesHelper.GetImageMetadataDTO(new ExifLoader(), new FileInfo(raw));

            Assert.Equal((4000, 3000), (metadata.Width, metadata.Height));
            Assert.Equal(DateTimeHelper.GetUnixTimeSeconds(new DateTime(2024, 5, 1, 12, 0, 0)), metadata.Attributes.DateTime);
            Assert.True(ImportHelper.IsFileSupported(metadata));
        }

        /// <summary>
        /// A little-endian TIFF: IFD0 with the image size and the Exif IFD pointer, the Exif IFD
        /// with DateTimeOriginal, then the date text. No pixels: nothing here decodes RAW pixels.
        /// </summary>
        private static void WriteRaw(string path, uint width, uint height, string captureDate)
        {
            var tiff = new List<byte> { 0x49, 0x49, 0x2A, 0x00, 8, 0, 0, 0, 3, 0 };
            Entry(tiff, 0x0100, 4, 1, width);
            Entry(tiff, 0x0101, 4, 1, height);
            Entry(tiff, 0x8769, 4, 1, 50);
            tiff.AddRange(new byte[4]);
            tiff.AddRange(new byte[] { 1, 0 });
            Entry(tiff, 0x9003, 2, captureDate.Length + 1, 68);
            tiff.AddRange(new byte[4]);
            tiff.AddRange(Encoding.ASCII.GetBytes(captureDate + "\0"));
            File.WriteAllBytes(path, tiff.ToArray());
        }

        private static void Entry(List<byte> tiff, int id, int type, int count, uint value)
        {
            tiff.AddRange(new[] { (byte)id, (byte)(id >> 8), (byte)type, (byte)0 });
            tiff.AddRange(BitConverter.GetBytes(count));
            tiff.AddRange(BitConverter.GetBytes(value));
        }
    }
}
