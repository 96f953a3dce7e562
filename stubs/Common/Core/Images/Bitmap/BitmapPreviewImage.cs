// Stand-in for Common.Core.Images.Bitmap (outside editor framework): plain stand-in, a preview held as a WPF bitmap.
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Core.Images.Base;

namespace Common.Core.Images.Bitmap
{
    public class BitmapPreviewImage : IPreviewImage
    {
        public BitmapPreviewImage(BitmapSource source)
        {
            Source = source;
        }

        public BitmapSource Source { get; private set; }

        public bool IsDisposed { get; private set; }

        public byte[] GetBytes()
        {
            if (Source == null)
            {
                return new byte[0];
            }

            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(Source));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>The bitmap keeps the color context it was decoded with.</summary>
        public Task UpdateColorContextAsync()
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            Source = null;
            IsDisposed = true;
        }
    }
}
