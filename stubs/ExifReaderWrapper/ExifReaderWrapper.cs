// Stand-in for ExifReaderWrapper (outside EXIF reader library): working replacement, EXIF, size and capture date read with MetadataExtractor (JPEG, TIFF, PNG, camera RAW, ...); pixels with System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;

namespace ExifReaderWrapper
{
    /// <summary>
    /// Reads the EXIF block and the stored pixel size of the files MetadataExtractor knows (JPEG,
    /// PNG, TIFF, the common camera RAW formats, ...).
    /// </summary>
    public static class ERWrapper
    {
        /// <summary>
        /// Returns null for a missing file or one MetadataExtractor cannot read.
        /// </summary>
        public static ERMetadataWrapper ReadExifData(string path)
        {
            try
            {
                var directories = ImageMetadataReader.ReadMetadata(path);
                var exif = directories.OfType<ExifDirectoryBase>().ToList();
                // The largest size stored: a RAW file holds its small previews too.
                var size = directories.Select(ExifTags.GetSize).OrderByDescending(x => x.Width * x.Height).FirstOrDefault();
                var metadata = new ERMetadataWrapper(ExifTags.GetString(exif, ExifTags.DateTimeOriginal))
                {
                    Width = size.Width,
                    Height = size.Height,
                    Orientation = (int)ExifTags.GetNumber(exif, ExifTags.Orientation),
                    Aperture = ExifTags.GetNumber(exif, ExifTags.FNumber),
                    CameraModel = ExifTags.GetString(exif, ExifTags.Model),
                    Iso = ExifTags.GetNumber(exif, ExifTags.Iso),
                    LensModel = ExifTags.GetString(exif, ExifTags.LensModel),
                    ShutterSpeed = ExifTags.GetNumber(exif, ExifTags.ExposureTime),
                    FocalLength = ExifTags.GetNumber(exif, ExifTags.FocalLength),
                    FocalLength35mm = ExifTags.GetNumber(exif, ExifTags.FocalLength35mm),
                    WhiteBalance = (int)ExifTags.GetNumber(exif, ExifTags.WhiteBalance),
                    MeteringMode = (int)ExifTags.GetNumber(exif, ExifTags.MeteringMode),
                    ExposureBias = ExifTags.GetNumber(exif, ExifTags.ExposureBias),
                    CameraName = ExifTags.GetString(exif, ExifTags.Make),
                    LensMaker = ExifTags.GetString(exif, ExifTags.LensMake),
                    FocusDistance = ExifTags.GetNumber(exif, ExifTags.SubjectDistance),
                    LightSource = (int)ExifTags.GetNumber(exif, ExifTags.LightSource),
                    MinFocalLength = ExifTags.GetNumber(exif, ExifTags.LensSpecification),
                    MaxFocalLength = ExifTags.GetNumber(exif, ExifTags.LensSpecification, 1)
                };
                // A camera writes at least its model and the exposure time.
                metadata.IsFull = metadata.CameraModel != null && metadata.ShutterSpeed > 0;
                return metadata;
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException
                                      || e is ImageProcessingException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// One file's readings; a missing tag reads as 0 or null.
    /// </summary>
    public class ERMetadataWrapper
    {
        private readonly string _captureDate;

        internal ERMetadataWrapper(string captureDate)
        {
            _captureDate = captureDate;
        }

        public bool IsFull { get; internal set; }

        public int Width { get; internal set; }

        public int Height { get; internal set; }

        /// <summary>
        /// EXIF orientation 1 to 8; values above 4 turn the image by a quarter.
        /// </summary>
        public int Orientation { get; internal set; }

        public float Aperture { get; internal set; }

        public string CameraModel { get; internal set; }

        public float Iso { get; internal set; }

        public string LensModel { get; internal set; }

        /// <summary>
        /// Exposure time in seconds.
        /// </summary>
        public float ShutterSpeed { get; internal set; }

        public float FocalLength { get; internal set; }

        public float FocalLength35mm { get; internal set; }

        public int WhiteBalance { get; internal set; }

        public int MeteringMode { get; internal set; }

        public float ExposureBias { get; internal set; }

        // Read also by the IExifLoader replacement (Common.Core.Interfaces.ExifLoader).
        internal string CameraName { get; set; }

        internal string LensMaker { get; set; }

        internal float FocusDistance { get; set; }

        internal int LightSource { get; set; }

        internal float MinFocalLength { get; set; }

        internal float MaxFocalLength { get; set; }

        /// <summary>
        /// DateTimeOriginal as EXIF writes it ("yyyy:MM:dd HH:mm:ss"), or null.
        /// </summary>
        public string GetCaptureDateString()
        {
            return _captureDate;
        }
    }

    /// <summary>
    /// The EXIF tags read here and their reading from MetadataExtractor's EXIF directories; the
    /// MiplWrapper replacement reads the orientation of the pixels it decodes from System.Drawing.
    /// </summary>
    internal static class ExifTags
    {
        internal const int Make = 0x010F;
        internal const int Model = 0x0110;
        internal const int Orientation = 0x0112;
        internal const int ExposureTime = 0x829A;
        internal const int FNumber = 0x829D;
        internal const int Iso = 0x8827;
        internal const int DateTimeOriginal = 0x9003;
        internal const int ExposureBias = 0x9204;
        internal const int SubjectDistance = 0x9206;
        internal const int MeteringMode = 0x9207;
        internal const int LightSource = 0x9208;
        internal const int FocalLength = 0x920A;
        internal const int WhiteBalance = 0xA403;
        internal const int FocalLength35mm = 0xA405;
        internal const int LensSpecification = 0xA432;
        internal const int LensMake = 0xA433;
        internal const int LensModel = 0xA434;

        /// <summary>
        /// Opened by path: libgdiplus (Mono) reads the EXIF block only for images loaded from a
        /// file. A file that is not an image throws OutOfMemoryException.
        /// </summary>
        internal static Image OpenImage(string path)
        {
            return Image.FromFile(path);
        }

        /// <summary>
        /// The value of the first directory that holds the tag; null when none does.
        /// </summary>
        internal static string GetString(IReadOnlyList<ExifDirectoryBase> directories, int id)
        {
            var text = directories.FirstOrDefault(x => x.ContainsTag(id))?.GetString(id, Encoding.UTF8)?.TrimEnd('\0', ' ');
            return string.IsNullOrEmpty(text) ? null : text;
        }

        /// <summary>
        /// The value at index of a number or rational tag of the first directory that holds it; 0
        /// when absent.
        /// </summary>
        internal static float GetNumber(IReadOnlyList<ExifDirectoryBase> directories, int id, int index = 0)
        {
            var directory = directories.FirstOrDefault(x => x.ContainsTag(id));
            var rationals = directory?.GetObject(id) is Rational[] array ? array : null;
            if (rationals != null)
            {
                return rationals.Length > index ? rationals[index].ToSingle() : 0;
            }

            return directory != null && index == 0 && directory.TryGetSingle(id, out var value) ? value : 0;
        }

        /// <summary>
        /// The "Image Width" and "Image Height" of a directory (JPEG, PNG, TIFF or RAW image, ...);
        /// empty when it has none.
        /// </summary>
        internal static Size GetSize(MetadataExtractor.Directory directory)
        {
            var width = directory.Tags.FirstOrDefault(x => x.Name == "Image Width");
            var height = directory.Tags.FirstOrDefault(x => x.Name == "Image Height");
            return width != null && height != null && directory.TryGetInt32(width.Type, out var w) && directory.TryGetInt32(height.Type, out var h)
                ? new Size(w, h)
                : Size.Empty;
        }

        /// <summary>
        /// The value of a SHORT tag (the orientation of decoded pixels); 0 when absent.
        /// </summary>
        internal static int GetShort(Image image, int id)
        {
            var value = Find(image, id)?.Value;
            return value?.Length >= 2 ? BitConverter.ToUInt16(value, 0) : 0;
        }

        private static PropertyItem Find(Image image, int id)
        {
            return image.PropertyIdList.Contains(id) ? image.GetPropertyItem(id) : null;
        }
    }
}
