// Stand-in for Common.Infrastructure.Events.EventArgs (outside framework): plain stand-in, the data handed to the renderer.
using Common.ImageProcessing.Primitives;

namespace Common.Infrastructure.Events.EventArgs
{
    /// <summary>
    /// The image to render for a document guid; ImageInfo is null when there is no preview.
    /// </summary>
    public class RenderImageArgs
    {
        public RenderImageArgs(string guid, ICommonImageInfo imageInfo = null)
        {
        }
    }
}
