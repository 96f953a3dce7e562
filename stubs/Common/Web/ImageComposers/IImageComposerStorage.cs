// Stand-in for Common.Web.ImageComposers (outside device sharing): plain stand-in, the holder of the current image composer.
using Common.Infrastructure.ImageProcessing.Composer;

namespace Common.Web.ImageComposers
{
    public interface IImageComposerStorage
    {
        IImageComposer CurrentImageComposer { get; }
    }
}
