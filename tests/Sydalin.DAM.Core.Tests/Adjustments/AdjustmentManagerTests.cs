using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Utils;
using Common.Infrastructure.Enums.FlipRotate;
using Common.Infrastructure.Interfaces.Image;
using Prism.Events;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Preview;
using Sydalin.DAM.Infrastructure.Interfaces;
using Sydalin.DAM.Example;
using Sydalin.DAM.Tests.Catalog;
using Sydalin.DAM.Tests.Gallery;
using Unity;
using Xunit;

namespace Sydalin.DAM.Tests.Adjustments
{
    /// <summary>
    /// Rotating images in the gallery through the AdjustmentManager that the example's
    /// registrations build, over the first commit's DBManagerFake.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public sealed class AdjustmentManagerTests : System.IDisposable
    {
        private readonly GalleryFolder _folder = new GalleryFolder();
        private readonly IUnityContainer _container = new UnityContainer();
        private readonly DBManagerFake _db;

        public AdjustmentManagerTests()
        {
            SharedDamState.Settings();
            Program.Register(_container, _folder.Folder);
            _db = new DBManagerFake(new DAMController(new TaskManager()));
            _container.RegisterInstance<IDBManager>(_db);
            // Unity reads every property of PreviewGetter, and one of them is of a WPF type that
            // Mono can't load, so the getter is made here from the same registrations.
            _container.RegisterFactory<IPreviewGetter>(c => new PreviewGetter(c.Resolve<ICacheManager>(), c.Resolve<IDAMCatalogPathsProvider>(),
                c.Resolve<IPreviewLoader>(), c.Resolve<IFiltersInfo>(), c.Resolve<IWorkspacesList>(), c.Resolve<IPreviewMemoryCache>(),
                c.Resolve<IPreviewDiskCacheManager>(), c.Resolve<IResultFactory>(), c.Resolve<IFiltersGroupFactory>(),
                c.Resolve<IHistoryStateLoader>(), c.Resolve<IImageSizeCalculator>(), c.Resolve<IEventAggregator>()));
        }

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public async Task ARotatedImageGetsANewOrientationStateStoredInTheCatalog()
        {
            var image = _folder.Add("a.jpg", System.DateTime.Now);
            var manager = _container.Resolve<AdjustmentManager>();

            await manager.ChangeStateRotationAsync(new List<IDAMImageModel> { image }, RotateDirection.Right);

            Assert.Equal("Change orientation", image.CurrentState.Name);
            Assert.Contains(image.CurrentState, await _db.GetImageStatesAsync(image));
        }
    }
}
