// Stand-in for Common.Infrastructure.Interfaces.Image (outside editor engine): working replacement for preview loading (files decoded with System.Drawing); plain stand-in for image size rules.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using MiplWrapper;

namespace Common.Infrastructure.Interfaces.Image
{
    public interface IImageSizeCalculator
    {
    }

    public interface IPreviewLoader
    {
        /// <summary>
        /// A rendered preview of the file, fitted into size; null when none can be made.
        /// </summary>
        IPreviewImage GetPreview(string path, Size size);

        /// <summary>
        /// The decoded file, upright and fitted into size; null when it cannot be read.
        /// </summary>
        IMiplImage GetThumbnail(string path, string guid, Size size, ImageOpenFlagWrapper openFlag);
    }

    /// <summary>
    /// Decodes thumbnails and previews of the file with MiplImage; a preview is made from the
    /// JPEG-encoded pixels.
    /// </summary>
    public class PreviewLoader : IPreviewLoader
    {
        private readonly Lazy<IPreviewImageFactory> _previewImageFactory;

        /// <summary>
        /// The factory makes WPF bitmaps, so it is created only when the first preview is made.
        /// </summary>
        public PreviewLoader(Lazy<IPreviewImageFactory> previewImageFactory)
        {
            _previewImageFactory = previewImageFactory;
        }

        public IPreviewImage GetPreview(string path, Size size)
        {
            using (var image = (MiplImage)MiplImage.Load(path, size).Image)
            using (var stream = new MemoryStream())
            {
                if (image?.Bitmap == null)
                {
                    return null;
                }

                image.Bitmap.Save(stream, ImageFormat.Jpeg);
                return _previewImageFactory.Value.CreatePreview(stream.ToArray(), BitmapCacheOption.OnLoad);
            }
        }

        public IMiplImage GetThumbnail(string path, string guid, Size size, ImageOpenFlagWrapper openFlag)
        {
            return MiplImage.Load(path, size).Image;
        }
    }
}
