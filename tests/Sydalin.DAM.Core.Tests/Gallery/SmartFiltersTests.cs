/*
 * Tests the smart filter nodes against an opened catalog: how their contents follow changes that
 * ImagesManager makes, and what the stored smart filter queries select. Two tests build a
 * SmartFilterNodeManager from the catalog's container and call InitSmartFiltersAsync, then look up
 * the default filter nodes in DAMStorage's SmartFilterCache by their default ids. One test moves
 * an image between All Photos and Lost Edits by setting the lost flag, and polls for the nodes to
 * change. Another runs each default filter's query directly against chosen records. The last
 * drives Recently Added from many tasks at once and checks that each import gets exactly one child
 * node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Managers.Nodes;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Tests.Catalog;
using Unity;
using Xunit;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;

namespace Sydalin.DAM.Tests.Gallery
{
    /// <summary>
    /// The smart filters as the library builds them at start-up, over the catalog database and its
    /// default smart-filter conditions, with ImagesManager changing the images.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public sealed class SmartFiltersTests : IDisposable
    {
        /// <summary>
        /// Each test gets a freshly opened catalog, and Dispose closes it.
        /// </summary>
        private readonly OpenedCatalog _catalog = new OpenedCatalog();

        public void Dispose()
        {
            _catalog.Dispose();
        }

        [Fact]
        public async Task ALostImageMovesToLostEditsAndBackToAllPhotosWhenFound()
        {
            var images = new List<IDAMImageModel> { _catalog.AddImage("a.jpg") };
            var storage = _catalog.Container.Resolve<DAMStorage>();
            // The manager is initialised with the single catalog image, so All Photos starts out
            // holding exactly that image.
            await new SmartFilterNodeManager(storage, _catalog.Container.Resolve<IDBManager>(), _catalog.Container.Resolve<INodeManager>(),
                _catalog.Images, _catalog.Container.Resolve<ISmartFilterNameConverter>()).InitSmartFiltersAsync(images);
            var allPhotos = storage.AllPhotosNodeModel;
            // TryGetValue's result isn't checked. If the Lost Edits node were missing, lostEdits
            // would be null and the later polls would throw.
            storage.SmartFilterCache.TryGetValue(SmartFilterNodeManager.GetDefaultSmartFilterId(DefaultSmartFiltersEnum.LostEdits), out var lostEdits);
            Assert.Equal(images, allPhotos.GetAllVisibleNodeImages());

            _catalog.Images.SetImagesLostAttribute(images, true);
            // The nodes may not have caught up by the time SetImagesLostAttribute returns, so the
            // test polls for up to 30 seconds. The image has to appear in Lost Edits and leave All
            // Photos.
            Assert.True(SpinWait.SpinUntil(() => lostEdits.Images.SequenceEqual(images) && !allPhotos.GetAllVisibleNodeImages().Any(), 30000));

            _catalog.Images.SetImagesLostAttribute(images, false);
            // Clearing the flag must reverse both moves.
            Assert.True(SpinWait.SpinUntil(() => !lostEdits.Images.Any() && allPhotos.GetAllVisibleNodeImages().SequenceEqual(images), 30000));
        }

        [Fact]
        public async Task AnOlderImportStaysInRecentlyAddedAndALostImageIsOnlyInLostEdits()
        {
            var old = _catalog.AddImage("old.jpg");
            // Imported 40 days ago, and still among the last imports the node shows.
            old.DBImage.ImportDate -= 40 * 24 * 60 * 60;
            var lost = _catalog.AddImage("lost.jpg");
            // Only the lost flag tells the two records apart, so the next three queries isolate
            // how each filter treats it.
            _catalog.Images.SetImagesLostAttribute(new List<IDAMImageModel> { lost }, true);
            // The queries run over these two records only, not over everything the catalog holds.
            var records = new List<IDBImageWrapper> { old.DBImage, lost.DBImage };

            Assert.Equal(new[] { old.Id }, await InQueryAsync(DefaultSmartFiltersEnum.RecentAdded, records));
            Assert.Equal(new[] { old.Id }, await InQueryAsync(DefaultSmartFiltersEnum.AllPhotos, records));
            // A lost image is in Lost Edits and in neither of the other two filters.
            Assert.Equal(new[] { lost.Id }, await InQueryAsync(DefaultSmartFiltersEnum.LostEdits, records));
        }

        [Fact]
        public async Task UpdatesOfOneImportAtOnceGiveRecentlyAddedOneChildHoldingEachImageOnce()
        {
            var storage = _catalog.Container.Resolve<DAMStorage>();
            await new SmartFilterNodeManager(storage, _catalog.Container.Resolve<IDBManager>(), _catalog.Container.Resolve<INodeManager>(),
                _catalog.Images, _catalog.Container.Resolve<ISmartFilterNameConverter>()).InitSmartFiltersAsync(new List<IDAMImageModel>());
            storage.SmartFilterCache.TryGetValue(SmartFilterNodeManager.GetDefaultSmartFilterId(DefaultSmartFiltersEnum.RecentAdded), out var recentAdded);
            // Ten imports with three images each, 30 in all. An image's ImportIndex is its
            // import's number, from 1 to 10.
            var imports = Enumerable.Range(1, 10).Select(index => Enumerable.Range(0, 3).Select(i =>
            {
                var image = _catalog.AddImage($"{index}/{i}.jpg");
                image.DBImage.ImportIndex = index;
                return image;
            }).ToList()).ToList();

            // An import that adds to several folders updates the node once for each of them; ten
            // imports, so that updates that meet on an index do so in at least one of them.
            foreach (var images in imports)
            {
                // The same three images are handed to the node by 16 tasks running at once, as if
                // each were one folder's update for that import.
                await Task.WhenAll(Enumerable.Range(0, 16).Select(_ => Task.Run(() => recentAdded.SetImagesFromDBAsync(images))));
            }

            // The children, ordered by Id, must match the imports in order, one child per import
            // with its three ids listed once each.
            Assert.Equal(imports.Select(Ids), recentAdded.Children.OrderBy(x => x.Id).Select(x => Ids(x.Images)));
            // 10 imports × 3 images gives 30. A lower count would mean images were lost, and a
            // higher one would mean images were counted twice.
            Assert.Equal(30, recentAdded.GetImagesCount());
        }

        /// <summary>
        /// The ids are sorted before joining, so the comparison ignores order. Ids 7, 5 and 6 all
        /// give "5,6,7".
        /// </summary>
        private static string Ids(IEnumerable<IDAMImageModel> images)
        {
            return string.Join(",", images.Select(x => x.Id).OrderBy(x => x));
        }

        /// <summary>
        /// The records the smart filter's query takes, as a node's re-query asks the catalog.
        /// </summary>
        private async Task<long[]> InQueryAsync(DefaultSmartFiltersEnum type, List<IDBImageWrapper> records)
        {
            var db = _catalog.Container.Resolve<IDBManager>();
            // The query is fetched the same way a node re-queries the catalog: first the default
            // filter record, then its query.
            var query = await db.GetSmartFilterQueryAsync(await db.GetSmartFilterAsync(type));
            // The catalog context filters the given records against that query and returns only
            // the matching ids.
            return _catalog.Context.GetImagesInQuery(query, records).Select(x => x.Id).ToArray();
        }
    }
}
