// Stand-in for Common.Core.Settings (outside editor framework): plain stand-in, the editor's image size calculator.
using Common.Infrastructure.Interfaces.Image;

namespace Common.Core.Settings
{
    public class ImageSizeCalculator : IImageSizeCalculator
    {
    }
}
