// Stand-in for Common.Infrastructure.Enums.FlipRotate (outside framework): working replacement, the flip and rotation enums src/ uses.
global using FlipRotate = Common.Infrastructure.Enums.FlipRotate;

namespace Common.Infrastructure.Enums.FlipRotate
{
    // The global alias above lets `FlipRotate.RotateDirection` (StateUpdateArgs, which imports
    // only Common.Infrastructure.Enums) name this namespace, while other files import it with
    // `using Common.Infrastructure.Enums.FlipRotate;`.

    public enum RotateDirection
    {
        Left,
        Right
    }

    public enum FlipDirection
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Clockwise rotation that makes the stored image upright.
    /// </summary>
    public enum RotationAngle
    {
        Rotate0,
        Rotate90,
        Rotate180,
        Rotate270
    }
}
