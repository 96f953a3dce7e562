// Stand-in for Common.Core.Interfaces.IExifLoader (outside framework): working replacement, EXIF through ExifReaderWrapper's MetadataExtractor reading.
using System.Drawing;
using ExifReaderWrapper;
using MiplWrapper;

namespace Common.Core.Interfaces
{
    public interface IExifLoader
    {
        /// <summary>
        /// Null for a missing file or one that cannot be read.
        /// </summary>
        ExifDataWrapper ReadMetadata(string path);
    }

    public class ExifLoader : IExifLoader
    {
        public ExifDataWrapper ReadMetadata(string path)
        {
            var metadata = ERWrapper.ReadExifData(path);
            if (metadata == null)
            {
                return null;
            }

            var size = MiplFlipRotateHelper.GetFlipRotateSize(new Size(metadata.Width, metadata.Height),
                (ImageOrientationEnum)metadata.Orientation);
            return new ExifDataWrapper
            {
                Width = size.Width,
                Height = size.Height,
                CreationTime = metadata.GetCaptureDateString(),
                CameraName = metadata.CameraName,
                CameraModel = metadata.CameraModel,
                LensMaker = metadata.LensMaker,
                LensPrettyName = metadata.LensModel,
                FNumber = metadata.Aperture,
                EV = metadata.ExposureBias,
                FocusDistance = metadata.FocusDistance,
                IsoSpeed = metadata.Iso,
                ShutterSpeed = metadata.ShutterSpeed,
                FocalLength = metadata.FocalLength,
                FocalLength35mm = metadata.FocalLength35mm,
                MaxFocalLength = metadata.MaxFocalLength,
                MinFocalLength = metadata.MinFocalLength,
                MeteringMode = metadata.MeteringMode,
                WhiteBalance = metadata.WhiteBalance,
                LightSource = metadata.LightSource
            };
        }
    }
}
