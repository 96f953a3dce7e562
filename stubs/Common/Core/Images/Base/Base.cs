// Stand-in for Common.Core.Images.Base (outside editor framework): plain stand-in, preview images and the flip/rotate transform of previews.
global using IPreviewImage = Common.Core.Images.Base.IPreviewImage;
using System;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Infrastructure.Models.FlipRotate;

namespace Common.Core.Images.Base
{
    /// <summary>A preview image of a photo.</summary>
    public interface IPreviewImage : IDisposable
    {
        bool IsDisposed { get; }

        /// <summary>The preview encoded (JPEG), for the caches.</summary>
        byte[] GetBytes();

        Task UpdateColorContextAsync();
    }

    public static class FlipRotateHelper
    {
        /// <summary>True when the info asks for any flip or rotation.</summary>
        public static bool CheckForFlipRotate(FlipRotateInfo flipRotateInfo)
        {
            return flipRotateInfo != null && !flipRotateInfo.IsDefault;
        }

        /// <summary>The bitmap flipped and rotated as the info says.</summary>
        public static BitmapSource ApplyFlipRotateTransform(WriteableBitmap bitmap, FlipRotateInfo flipRotateInfo)
        {
            var transform = new TransformGroup();
            transform.Children.Add(new ScaleTransform(flipRotateInfo.IsFlippedHorizontally ? -1 : 1, flipRotateInfo.IsFlippedVertically ? -1 : 1));
            transform.Children.Add(new RotateTransform(flipRotateInfo.RotationAngle));
            return new TransformedBitmap(bitmap, transform);
        }
    }
}
