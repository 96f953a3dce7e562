// Stand-in for MiplWrapper (outside image library): working replacement, images decoded with System.Drawing; RAW files are not decoded.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Common.Files.Helpers;
using ExifReaderWrapper;

namespace MiplWrapper
{
    /// <summary>
    /// EXIF orientation numbering: the turn (counterclockwise) and flip that show the stored pixels
    /// upright.
    /// </summary>
    public enum ImageOrientationEnum
    {
        Normal = 1,
        FlippedHorizontal = 2,
        Rotated180CCW = 3,
        FlippedVertical = 4,
        Rotated270CCWFlippedHorizontal = 5,
        Rotated270CCW = 6,
        Rotated90CCWFlippedHorizontal = 7,
        Rotated90CCW = 8
    }

    public enum ImageOpenFlagWrapper
    {
        MIPL_OPEN_READ_EDITED = 1
    }

    public enum MiplReaderErrorCode
    {
        IR_OK,
        IR_FILE_NOT_FOUND,
        IR_UNSUPPORTED_FORMAT
    }

    public interface IMiplImage : IDisposable
    {
        /// <summary>
        /// Pixel size as shown (orientation applied); empty for a RAW file.
        /// </summary>
        Size GetSize();

        bool GetIsRaw();

        MiplReaderErrorCode GetLoadState();
    }

    public class MiplImageLoadResult
    {
        public MiplImageLoadResult(MiplReaderErrorCode loadResult, IMiplImage image)
        {
            LoadResult = loadResult;
            Image = image;
        }

        public MiplReaderErrorCode LoadResult { get; }

        public IMiplImage Image { get; }
    }

    /// <summary>
    /// A decoded image turned upright by its EXIF orientation. A RAW file is known by its extension
    /// and holds no pixels, since its developing belongs to the editor's renderer.
    /// </summary>
    public sealed class MiplImage : IMiplImage
    {
        private MiplImage(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        /// <summary>
        /// The upright pixels; null for a RAW file.
        /// </summary>
        public Bitmap Bitmap { get; }

        /// <summary>
        /// Decodes the file; a non-empty maxSize scales the upright image down to fit in it.
        /// </summary>
        public static MiplImageLoadResult Load(string path, Size maxSize)
        {
            var fileInfo = new FileInfo(path);
            if (!fileInfo.Exists || fileInfo.Length == 0)
            {
                return new MiplImageLoadResult(MiplReaderErrorCode.IR_FILE_NOT_FOUND, null);
            }

            if (ImageFileTypes.IsRawExtension(fileInfo.Extension))
            {
                return new MiplImageLoadResult(MiplReaderErrorCode.IR_OK, new MiplImage(null));
            }

            try
            {
                using (var image = ExifTags.OpenImage(path))
                {
                    var orientation = (ImageOrientationEnum)ExifTags.GetShort(image, ExifTags.Orientation);
                    var uprightSize = MiplFlipRotateHelper.GetFlipRotateSize(image.Size, orientation);
                    double scale = maxSize.IsEmpty
                        ? 1
                        : Math.Min(1, Math.Min((double)maxSize.Width / uprightSize.Width, (double)maxSize.Height / uprightSize.Height));
                    var bitmap = new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
                    bitmap.RotateFlip(MiplFlipRotateHelper.GetRotateFlipType(orientation));
                    return new MiplImageLoadResult(MiplReaderErrorCode.IR_OK, new MiplImage(bitmap));
                }
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException
                                      || e is ExternalException || e is OutOfMemoryException)
            {
                return new MiplImageLoadResult(MiplReaderErrorCode.IR_UNSUPPORTED_FORMAT, null);
            }
        }

        public Size GetSize()
        {
            return Bitmap?.Size ?? Size.Empty;
        }

        public bool GetIsRaw()
        {
            return Bitmap == null;
        }

        public MiplReaderErrorCode GetLoadState()
        {
            return MiplReaderErrorCode.IR_OK;
        }

        public void Dispose()
        {
            Bitmap?.Dispose();
        }
    }

    /// <summary>
    /// Camera metadata as the fallback reader gives it; Width and Height are the upright size.
    /// </summary>
    public class ExifDataWrapper
    {
        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// DateTimeOriginal as EXIF writes it ("yyyy:MM:dd HH:mm:ss"), or null.
        /// </summary>
        public string CreationTime { get; set; }

        public string CameraName { get; set; }

        public string CameraModel { get; set; }

        public string LensMaker { get; set; }

        public string LensPrettyName { get; set; }

        public float FNumber { get; set; }

        public float EV { get; set; }

        public float FocusDistance { get; set; }

        public float IsoSpeed { get; set; }

        /// <summary>
        /// Exposure time in seconds.
        /// </summary>
        public float ShutterSpeed { get; set; }

        public float FocalLength { get; set; }

        public float FocalLength35mm { get; set; }

        public float MaxFocalLength { get; set; }

        public float MinFocalLength { get; set; }

        public int MeteringMode { get; set; }

        public int WhiteBalance { get; set; }

        public int LightSource { get; set; }
    }

    public static class MiplFlipRotateHelper
    {
        /// <summary>
        /// The size after the orientation is applied: a quarter turn (5 to 8) swaps the sides.
        /// </summary>
        public static Size GetFlipRotateSize(Size size, ImageOrientationEnum orientation)
        {
            return orientation >= ImageOrientationEnum.Rotated270CCWFlippedHorizontal
                ? new Size(size.Height, size.Width)
                : size;
        }

        internal static RotateFlipType GetRotateFlipType(ImageOrientationEnum orientation)
        {
            switch (orientation)
            {
                case ImageOrientationEnum.FlippedHorizontal:
                    return RotateFlipType.RotateNoneFlipX;
                case ImageOrientationEnum.Rotated180CCW:
                    return RotateFlipType.Rotate180FlipNone;
                case ImageOrientationEnum.FlippedVertical:
                    return RotateFlipType.RotateNoneFlipY;
                case ImageOrientationEnum.Rotated270CCWFlippedHorizontal:
                    return RotateFlipType.Rotate90FlipX;
                case ImageOrientationEnum.Rotated270CCW:
                    return RotateFlipType.Rotate90FlipNone;
                case ImageOrientationEnum.Rotated90CCWFlippedHorizontal:
                    return RotateFlipType.Rotate270FlipX;
                case ImageOrientationEnum.Rotated90CCW:
                    return RotateFlipType.Rotate270FlipNone;
                default:
                    return RotateFlipType.RotateNoneFlipNone;
            }
        }
    }
}
