// Stand-in for Common.Infrastructure.Interfaces.Image (outside editor engine): plain stand-in, preview loading and image size rules.
using System.Drawing;
using Common.Core.Images.Base;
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
    /// Decodes thumbnails with MiplImage. Previews are the editor renderer's work, which this host
    /// does not have, so GetPreview makes none.
    /// </summary>
    public class PreviewLoader : IPreviewLoader
    {
        public IPreviewImage GetPreview(string path, Size size)
        {
            return null;
        }

        public IMiplImage GetThumbnail(string path, string guid, Size size, ImageOpenFlagWrapper openFlag)
        {
            return MiplImage.Load(path, size).Image;
        }
    }
}
