using System.Linq;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Tests.Catalog;
using Unity;
using Xunit;

namespace Sydalin.DAM.Tests.Import
{
    /// <summary>
    /// The full metadata read through the image-metadata manager the example registers, over the
    /// catalog database.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public sealed class ImageSizesTests : System.IDisposable
    {
        private readonly OpenedCatalog _catalog = new OpenedCatalog();

        public void Dispose()
        {
            _catalog.Dispose();
        }

        [Fact]
        public void TheSizeReadWithTheMetadataIsStoredInTheCatalog()
        {
            var image = _catalog.AddImage("a.jpg", 40, 30);
            // The file is replaced by a larger picture.
            _catalog.WriteJpeg("a.jpg", 64, 48);

            _catalog.Container.Resolve<IImageImportingManager>().UpdateImagesMetadataIfNeeded(new[] { image });

            using (var reopened = _catalog.Reopen())
            {
                var record = reopened.GetImages().Single(x => x.Id == image.Id);
                Assert.Equal((64, 48), (record.Width, record.Height));
            }
        }
    }
}
