// Stand-in for the Common.Core.Interfaces implementations the host registers (outside editor host): ImageLoader is a working replacement (decodes through MiplWrapper.MiplImage); the others are plain stand-ins (renderer, UI controller, layers, workspaces, preview factory) that keep state and do nothing else.
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Core.DataModels;
using Common.Core.DataModels.History;
using Common.Core.Images.Base;
using Common.Core.Images.Bitmap;
using Common.Core.Models.Image;
using Common.Core.Settings;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.EventArgs;
using MiplWrapper;

namespace Common.Core.Interfaces
{
    /// <summary>Decodes image files with MiplWrapper.MiplImage.</summary>
    public class ImageLoader : IImageLoader
    {
        public ImageInfo CreateImageInfo(IMiplImage image, string path, CancellationToken token)
        {
            var size = image.GetSize();
            return new ImageInfo { ImageSize = size, CurrentImageSize = size, FileInfo = new FileInfo(path) };
        }

        public MiplImageLoadResult OpenImage(string path, string imageGuid, Size size, CancellationToken cancellationToken,
            bool isRawDevelopApply, bool isPreview = false, bool isFastRawPreview = false, long loaderId = -1)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return MiplImage.Load(path, size);
        }
    }

    /// <summary>The editor's renderer: keeps the image state; renders nothing.</summary>
    public class RenderManager : IRenderManager
    {
        public ImageState ImageState { get; } = new ImageState(new ImageSizeCalculator(), null);

        public void ClearRender()
        {
        }

        public void UpdateImageStateInfo()
        {
        }

        public void RenderImageOriginal()
        {
        }

        public void RenderImageCurrent()
        {
        }

        public void RenderImageOriginalZoom()
        {
        }

        public void RenderImageCurrentZoom()
        {
        }

        public void SetStartLoadingImage(string imageGuid)
        {
        }

        public void InitRender(IntSize size)
        {
        }

        public void SetPreview(RenderImageArgs args)
        {
        }

        /// <summary>Nothing is rendered here.</summary>
        public RenderedImage GetImageCurrent()
        {
            return new RenderedImage();
        }

        public void GenerateHistogram(IPreviewImage preview)
        {
        }
    }

    /// <summary>What the renderer shows now.</summary>
    public class RenderedImage
    {
        public BitmapSource Image { get; set; }
    }

    /// <summary>The editor window's controller; document-load notices do nothing here.</summary>
    public class UIController : IUIController
    {
        public void StartDocumentLoad()
        {
        }

        public void StopDocumentLoad()
        {
        }
    }

    public class LayersManager : ILayersManager
    {
        public void Dispose()
        {
        }
    }

    public class WorkspacesManager : IWorkspacesManager
    {
    }

    public class EraseSettings : IEraseSettings
    {
    }

    public class DocumentManager : IDocumentManager
    {
    }

    /// <summary>Video metadata is not read here: no size and no duration.</summary>
    public class VideoFilesHelper : IVideoFilesHelper
    {
        public Size GetVideoSize(string videoPath)
        {
            return Size.Empty;
        }

        public System.TimeSpan GetVideoDuration(string videoPath)
        {
            return System.TimeSpan.Zero;
        }
    }

    public class ImageReaderWrapper : IImageReaderWrapper
    {
        /// <summary>Loads are not cancellable here.</summary>
        public void CancelImageLoad(long loaderId)
        {
        }
    }

    public class ImageWriterWrapper : IImageWriterWrapper
    {
    }

    /// <summary>Makes bitmap previews from encoded bytes or bitmaps.</summary>
    public class PreviewImageFactory : IPreviewImageFactory
    {
        public IPreviewImage CreatePreview(byte[] previewData, BitmapCacheOption cacheOption)
        {
            if (previewData == null || previewData.Length == 0)
            {
                return null;
            }

            var bitmap = new BitmapImage();
            using (var stream = new MemoryStream(previewData))
            {
                bitmap.BeginInit();
                bitmap.CacheOption = cacheOption;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
            }

            if (bitmap.CanFreeze)
            {
                bitmap.Freeze();
            }

            return new BitmapPreviewImage(bitmap);
        }

        public IPreviewImage CreatePreview(BitmapSource bitmap)
        {
            return bitmap == null ? null : new BitmapPreviewImage(bitmap);
        }
    }
}
