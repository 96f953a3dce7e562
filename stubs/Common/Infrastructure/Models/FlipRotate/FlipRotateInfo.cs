// Stand-in for Common.Infrastructure.Models.FlipRotate (outside framework): working replacement, the orientation of an image as rotation and flips.
using Common.Infrastructure.Enums.FlipRotate;
using MiplWrapper;

namespace Common.Infrastructure.Models.FlipRotate
{
    /// <summary>
    /// The clockwise rotation and the flip that turn the stored pixels upright.
    /// </summary>
    public class FlipRotateInfo
    {
        public RotationAngle Angle { get; set; }

        public bool IsFlippedHorizontally { get; set; }

        public bool IsFlippedVertically { get; set; }

        /// <summary>
        /// The clockwise rotation in degrees.
        /// </summary>
        public double RotationAngle
        {
            get
            {
                switch (Angle)
                {
                    case Enums.FlipRotate.RotationAngle.Rotate90:
                        return 90;
                    case Enums.FlipRotate.RotationAngle.Rotate180:
                        return 180;
                    case Enums.FlipRotate.RotationAngle.Rotate270:
                        return 270;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// True when neither a rotation nor a flip is needed.
        /// </summary>
        public bool IsDefault => Angle == Enums.FlipRotate.RotationAngle.Rotate0 && !IsFlippedHorizontally && !IsFlippedVertically;

        /// <summary>
        /// Sets the rotation and flips from an EXIF orientation value.
        /// </summary>
        public void SetFlipRotateInfo(ImageOrientationEnum orientation)
        {
            IsFlippedHorizontally = false;
            IsFlippedVertically = false;
            switch (orientation)
            {
                case ImageOrientationEnum.FlippedHorizontal:
                    Angle = Enums.FlipRotate.RotationAngle.Rotate0;
                    IsFlippedHorizontally = true;
                    break;
                case ImageOrientationEnum.Rotated180CCW:
                    Angle = Enums.FlipRotate.RotationAngle.Rotate180;
                    break;
                case ImageOrientationEnum.FlippedVertical:
                    Angle = Enums.FlipRotate.RotationAngle.Rotate0;
                    IsFlippedVertically = true;
                    break;
                case ImageOrientationEnum.Rotated270CCWFlippedHorizontal:
                    Angle = Enums.FlipRotate.RotationAngle.Rotate90;
                    IsFlippedHorizontally = true;
                    break;
                case ImageOrientationEnum.Rotated270CCW:
                    Angle = Enums.FlipRotate.RotationAngle.Rotate90;
                    break;
                case ImageOrientationEnum.Rotated90CCWFlippedHorizontal:
                    Angle = Enums.FlipRotate.RotationAngle.Rotate270;
                    IsFlippedHorizontally = true;
                    break;
                case ImageOrientationEnum.Rotated90CCW:
                    Angle = Enums.FlipRotate.RotationAngle.Rotate270;
                    break;
                default:
                    Angle = Enums.FlipRotate.RotationAngle.Rotate0;
                    break;
            }
        }
    }
}
