/*
 * Converts a preview into renderable image info: only a BitmapPreviewImage is converted, from its
 * Source and the given color profile.
 */
namespace Sydalin.DAM.Core.Converters
{
    using Common.Core.Images.Bitmap;
    using Common.Infrastructure.Images;
    using Common.ImageProcessing.Primitives;

    using MiplWrapper;

    public static class ImageConverters
    {
        public static ICommonImageInfo GetCommonImageInfo(IPreviewImage previewImage, string colorProfile)
        {
            ICommonImageInfo imageInfo = null;
            // Any other preview type leaves imageInfo null, and null is returned.
            if (previewImage is BitmapPreviewImage bitmapPreview)
            {
                imageInfo = MiplGLRenderer.CreatedNewImageInfo(bitmapPreview.Source, colorProfile);
            }

            return imageInfo;
        }
    }
}
