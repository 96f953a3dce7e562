/*
 * Turns the current cropped image of a processing into a preview image, rendered with the
 * monitor's color context and profile. When FlipRotateInfo calls for it, a flip/rotate transform
 * is applied first. The handler also reports the model size it was built with.
 */
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Core.Models;
using Common.Infrastructure.Models.FlipRotate;
using Common.Native.Models;
using Sydalin.DAM.Core.Interfaces;
using MiplWrapper;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace Sydalin.DAM.Core.Models.Preview
{
    public class PreviewProcessingHandler : IPreviewProcessingHandler
    {
        private readonly Size _modelSize;
        private readonly IPreviewImageFactory _previewImageFactory;

        public FlipRotateInfo FlipRotateInfo { get; } = null;

        public PreviewProcessingHandler(Size modelSize, IPreviewImageFactory previewImageFactory,
            FlipRotateInfo flipRotateInfo = null)
        {
            _modelSize = modelSize;
            _previewImageFactory = previewImageFactory;
            FlipRotateInfo = flipRotateInfo;
        }

        /// <summary>
        /// A null processing gives null. If the rendered frame is null or no flip/rotate is needed,
        /// the frame passes to the factory unchanged.
        /// </summary>
        public IPreviewImage ProcessPreview(IProcessingExtended processing)
        {
            if (processing == null)
            {
                return null;
            }

            var result = processing.GetCurrentCroppedImage().GetImage(MonitorInfo.ColorContext, MonitorInfo.MiplColorProfile);

            var bitmapFrame = result.GetData();

            if (bitmapFrame != null && FlipRotateHelper.CheckForFlipRotate(FlipRotateInfo))
            {
                // The transform works on a writable copy of the frame. The rebuilt frame gets the
                // monitor color context attached again and is frozen when possible, so it can be
                // read from other threads. It replaces the stored result before the factory is
                // called.
                var flipHorizontal = FlipRotateHelper.ApplyFlipRotateTransform(new WriteableBitmap(bitmapFrame),
                    FlipRotateInfo);
                var listTransformDependent = new ReadOnlyCollection<System.Windows.Media.ColorContext>(
                    new List<System.Windows.Media.ColorContext> { MonitorInfo.ColorContext, });
                bitmapFrame = BitmapFrame.Create(flipHorizontal, null, null, listTransformDependent);
                if (bitmapFrame.CanFreeze)
                {
                    bitmapFrame.Freeze();
                }

                result.SetResult(bitmapFrame);
            }

            return _previewImageFactory.CreatePreview(result.GetData());
        }

        /// <summary>
        /// Returns the size passed to the constructor.
        /// </summary>
        public Size GetImageSize()
        {
            return new Size(_modelSize.Width, _modelSize.Height);
        }
    }
}
