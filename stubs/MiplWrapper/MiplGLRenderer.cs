// Stand-in for MiplWrapper.MiplGLRenderer (outside GL renderer): plain stand-in, image info carrying only the bitmap's size.
using System.Windows.Media.Imaging;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    public static class MiplGLRenderer
    {
        /// <summary>
        /// The renderer's texture is not built; the colour profile is not applied.
        /// </summary>
        public static ICommonImageInfo CreatedNewImageInfo(BitmapSource source, string colorProfile)
        {
            return new RendererImageInfo(new IntSize(source.PixelWidth, source.PixelHeight));
        }

        private class RendererImageInfo : ICommonImageInfo
        {
            public RendererImageInfo(IntSize size)
            {
                Size = size;
            }

            public IntSize Size { get; }
        }
    }
}
