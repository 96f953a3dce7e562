// Stand-in for Common.Core.Models.Image (outside editor framework): plain stand-in, the image storage and state of a document as the library sets and reads them.
using System;
using System.Drawing;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Models;
using Common.Infrastructure.Enums.FlipRotate;
using Common.Infrastructure.Interfaces.Image;
using Common.Infrastructure.Models.FlipRotate;
using Prism.Events;

namespace Common.Core.Models.Image
{
    public class ImageStorage : IImageStorage
    {
        public ImageState ImageState { get; set; }

        public ImageInfo ImageInfo { get; set; }

        public FlipRotateInfo FlipRotateInfo { get; set; }

        public ICropAdjustment CropAdjustment { get; set; }

        /// <summary>Sets the working size.</summary>
        public void SetImageSize(Size size)
        {
            ImageInfo.CurrentImageSize = size;
        }

        /// <summary>
        /// The working size becomes the crop size (when there is a crop), turned by a quarter
        /// rotation of <paramref name="flipRotateInfo"/>; the orientation is kept.
        /// </summary>
        public void UpdateImageSize(FlipRotateInfo flipRotateInfo)
        {
            var size = CropAdjustment?.CropSize ?? ImageInfo.CurrentImageSize;
            if (flipRotateInfo != null && (flipRotateInfo.Angle == RotationAngle.Rotate90 || flipRotateInfo.Angle == RotationAngle.Rotate270))
            {
                size = new Size(size.Height, size.Width);
            }

            ImageInfo.CurrentImageSize = size;
            FlipRotateInfo = flipRotateInfo ?? FlipRotateInfo;
        }
    }

    public class ImageState
    {
        private ImageLoadState _imageLoadState = new ImageLoadState();

        public ImageState(IImageSizeCalculator imageSizeCalculator, IEventAggregator eventAggregator)
        {
        }

        public event Action<ImageLoadState> ImageLoadStateChanged;

        public ImageLoadState GetImageLoadState()
        {
            return _imageLoadState;
        }

        public void SetImageLoadState(ImageLoadState imageLoadState)
        {
            _imageLoadState = imageLoadState;
            ImageLoadStateChanged?.Invoke(imageLoadState);
        }
    }

    /// <summary>Export-side hooks for applying a history step (the editor's; kept only).</summary>
    public class ExportDeserializeSpecific
    {
        public ExportDeserializeSpecific(IImageLoader imageLoader)
        {
        }
    }
}
