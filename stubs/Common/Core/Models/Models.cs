// Stand-in for Common.Core.Models (outside editor framework): crop adjustments and their text form (working replacement), preview deserialization hooks (plain stand-in).
global using ICropAdjustment = Common.Core.Models.ICropAdjustment;
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Interfaces.Image;

namespace Common.Core.Models
{
    /// <summary>A crop: the kept rectangle on the canvas it was made on.</summary>
    public interface ICropAdjustment
    {
        Rectangle CropRectangle { get; }

        Size CropSize { get; }
    }

    public class CropAdjustment : ICropAdjustment
    {
        public CropAdjustment(Rectangle cropRectangle, Size canvasSize)
        {
            CropRectangle = cropRectangle;
        }

        public Rectangle CropRectangle { get; }

        public Size CropSize => CropRectangle.Size;
    }

    /// <summary>
    /// Crop info text of a state: "x;y;width;height;canvasWidth;canvasHeight" in invariant
    /// integers. Anything else (empty, or another format) is no crop.
    /// </summary>
    public static class CropHelper
    {
        public static string Serialize(ICropAdjustment cropAdjustment, IntSize canvasSize)
        {
            if (cropAdjustment == null)
            {
                return null;
            }

            var rectangle = cropAdjustment.CropRectangle;
            return string.Join(";", new[] { rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, canvasSize.Width, canvasSize.Height }
                .Select(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        public static bool TryParse(string cropInfo, out ICropAdjustment cropAdjustment)
        {
            cropAdjustment = null;
            var parts = cropInfo?.Split(';');
            if (parts == null || parts.Length != 6)
            {
                return false;
            }

            var values = new int[6];
            for (var i = 0; i < 6; i++)
            {
                if (!int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]))
                {
                    return false;
                }
            }

            if (values[2] <= 0 || values[3] <= 0)
            {
                return false;
            }

            cropAdjustment = new CropAdjustment(new Rectangle(values[0], values[1], values[2], values[3]), new Size(values[4], values[5]));
            return true;
        }

        /// <summary>The crop size of the crop info; false when there is no crop.</summary>
        public static bool TryGetSize(string cropInfo, out Size size)
        {
            var parsed = TryParse(cropInfo, out var cropAdjustment);
            size = parsed ? cropAdjustment.CropSize : Size.Empty;
            return parsed;
        }

        /// <summary>
        /// The crop scaled from the canvas <paramref name="canvasSize"/> to
        /// <paramref name="newCanvasSize"/>; null stays null.
        /// </summary>
        public static ICropAdjustment ChangeCropCanvasSize(ICropAdjustment cropAdjustment, Size canvasSize, Size newCanvasSize)
        {
            if (cropAdjustment == null || canvasSize.Width <= 0 || canvasSize.Height <= 0)
            {
                return cropAdjustment;
            }

            var scaleX = newCanvasSize.Width / (double)canvasSize.Width;
            var scaleY = newCanvasSize.Height / (double)canvasSize.Height;
            var rectangle = cropAdjustment.CropRectangle;
            var scaled = new Rectangle(
                (int)Math.Round(rectangle.X * scaleX),
                (int)Math.Round(rectangle.Y * scaleY),
                Math.Max(1, (int)Math.Round(rectangle.Width * scaleX)),
                Math.Max(1, (int)Math.Round(rectangle.Height * scaleY)));
            return new CropAdjustment(scaled, newCanvasSize);
        }
    }

    /// <summary>Preview-side hooks for applying a history step (the editor's; kept only).</summary>
    public class PreviewDeserializeSpecific
    {
        public PreviewDeserializeSpecific(IPreviewLoader previewLoader, Size textureSize, Size imageSize)
        {
        }
    }
}
