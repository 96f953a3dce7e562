using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Sydalin.DAM.Tests.Import
{
    /// <summary>
    /// Writes small JPEG files with an optional EXIF capture date and orientation. libgdiplus cannot
    /// set property items, so the EXIF block (APP1) is put in after the start marker by hand.
    /// </summary>
    internal static class TestJpeg
    {
        public static void Write(string path, int width, int height, string captureDate = null, short orientation = 1)
        {
            var jpeg = new MemoryStream();
            using (var bitmap = new Bitmap(width, height))
            {
                bitmap.Save(jpeg, ImageFormat.Jpeg);
            }

            var bytes = jpeg.ToArray();
            var exif = Exif(captureDate, orientation);
            using (var file = File.Create(path))
            {
                file.Write(bytes, 0, 2);
                file.Write(new byte[] { 0xFF, 0xE1, (byte)((exif.Length + 2) >> 8), (byte)(exif.Length + 2) }, 0, 4);
                file.Write(exif, 0, exif.Length);
                file.Write(bytes, 2, bytes.Length - 2);
            }
        }

        /// <summary>
        /// "Exif\0\0", a little-endian TIFF header, IFD0 with Orientation and the Exif IFD pointer,
        /// and the Exif IFD with DateTimeOriginal.
        /// </summary>
        private static byte[] Exif(string captureDate, short orientation)
        {
            var date = Encoding.ASCII.GetBytes((captureDate ?? "") + "\0");
            var tiff = new List<byte> { 0x49, 0x49, 0x2A, 0x00, 8, 0, 0, 0, 2, 0 };
            Entry(tiff, 0x0112, 3, 1, (ushort)orientation);
            Entry(tiff, 0x8769, 4, 1, 38);
            tiff.AddRange(new byte[4]);
            tiff.AddRange(new byte[] { captureDate == null ? (byte)0 : (byte)1, 0 });
            if (captureDate != null)
            {
                Entry(tiff, 0x9003, 2, date.Length, 56);
            }

            tiff.AddRange(new byte[4]);
            if (captureDate != null)
            {
                tiff.AddRange(date);
            }

            var result = new List<byte>(Encoding.ASCII.GetBytes("Exif\0\0"));
            result.AddRange(tiff);
            return result.ToArray();
        }

        private static void Entry(List<byte> tiff, int id, int type, int count, uint value)
        {
            tiff.AddRange(new[] { (byte)id, (byte)(id >> 8), (byte)type, (byte)0 });
            tiff.AddRange(System.BitConverter.GetBytes(count));
            tiff.AddRange(System.BitConverter.GetBytes(value));
        }
    }
}
