/*
 * Checks an album node's life cycle: binding images to it, unbinding some, and removing it from
 * the tree and from the storage's collection cache. Album builds each node over a hand-made
 * DBFilterWrapper row, attaches it to its parent and caches it under its id. Remove then has both
 * the parent's child list and the cache entry to undo, and the test checks each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Tests.Catalog;
using Sydalin.DAM.Tests.Gallery;
using Unity;
using Xunit;

namespace Sydalin.DAM.Tests.Albums
{
    /// <summary>
    /// Albums through the NodeManager that the example's registrations build, over DBManagerFake.
    /// The fake stores no albums (it makes no row for a new one), so each
    /// album node is built over its row as the tree load builds it.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public sealed class AlbumTests : IDisposable
    {
        /// <summary>
        /// A temporary gallery folder for the test images, deleted again in Dispose.
        /// </summary>
        private readonly GalleryFolder _folder = new GalleryFolder();
        private readonly IUnityContainer _container;
        private readonly DAMStorage _storage;
        private readonly INodeManager _nodeManager;

        public AlbumTests()
        {
            // The container comes from the shared registrations over this folder; storage and node
            // manager are resolved from it so the album nodes and the test see the same cache.
            _container = SharedDamState.Registered(_folder.Folder);
            _storage = _container.Resolve<DAMStorage>();
            _nodeManager = _container.Resolve<INodeManager>();
        }

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public async Task AnAlbumTakesImagesLetsThemGoAndLeavesTheTreeWhenRemoved()
        {
            // A root album (id 1, no parent) with one child album (id 2), so removal can be
            // checked against the parent and the cache.
            var albums = Album(1, "Albums", null);
            var holiday = Album(2, "Holiday", albums);
            var a = _folder.Add("a.jpg", DateTime.Now);
            var b = _folder.Add("b.jpg", DateTime.Now);

            // Images are compared sorted by file name, so the test does not depend on the order
            // binding stores them in.
            await holiday.BindImagesToNodeAsync(new List<IDAMImageModel> { a, b });
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, holiday.Images.Select(x => x.GetFileName()).OrderBy(x => x));

            holiday.UnbindImagesFromNode(new List<IDAMImageModel> { a });
            // After unbinding a, only b is left, in a one-element sequence.
            Assert.Equal(new[] { b }, holiday.Images);

            // Removing the child empties the root's children and drops id 2 from the cache, while
            // the root's id 1 entry stays.
            holiday.Remove();
            Assert.Empty(albums.Children);
            Assert.False(_storage.CollectionCache.TryGetValue(2, out _));
            Assert.True(_storage.CollectionCache.TryGetValue(1, out _));
        }

        private CollectionNodeModel Album(long id, string name, CollectionNodeModel parent)
        {
            var album = new CollectionNodeModel(new DBFilterWrapper { Id = id, Name = name }, parent, _nodeManager);
            // A root album has no parent, so the null-conditional call skips attaching it.
            parent?.AddChild(album);
            // Cached under the row id, the key the removal check looks up.
            _storage.CollectionCache.Add(id, album);
            return album;
        }
    }
}
