/*
 * Checks that the gallery view receives what the current node announces when the example program's
 * view hand-off is wired onto a container registered over a temporary folder. Each test makes a
 * collection node the current node, then drives it by raising its gallery events, binding images
 * to it, or adding child images and changing the RAW+JPG display option. The results are read back
 * from DAMStorage's gallery images, GalleryManager's multi-selection, or the node's filtered
 * images. The class joins the shared-state collection, so xUnit runs it one test at a time with
 * the other classes there. Dispose puts the shared display option back to ShowAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Example;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Tests.Catalog;
using Unity;
using Xunit;

namespace Sydalin.DAM.Tests.Gallery
{
    /// <summary>
    /// What the example's gallery view hands on from the current node of the NodeManager that the
    /// example's registrations build: its gallery images, and the RAW+JPG display option.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public sealed class GalleryViewHandOffTests : IDisposable
    {
        /// <summary>
        /// A fixed capture time for every image. None of these tests depend on when an image was
        /// taken.
        /// </summary>
        private static readonly DateTime Noon = new DateTime(2024, 5, 1, 12, 0, 0);
        private readonly GalleryFolder _folder = new GalleryFolder();
        private readonly IUnityContainer _container;
        private readonly INodeManager _nodes;
        private readonly CollectionNodeModel _album;

        public GalleryViewHandOffTests()
        {
            // The container's registrations are built over this test's temporary folder.
            _container = SharedDamState.Registered(_folder.Folder);
            // The view hand-off has to be wired before any node event is raised, otherwise nothing
            // would forward the node's images to the gallery.
            Program.HandOnViewEvents(_container);
            _nodes = _container.Resolve<INodeManager>();
            // A standalone album node over a filter record with Id 1, created with the container's
            // node manager so that it can become the current node.
            _album = new CollectionNodeModel(new DBFilterWrapper { Id = 1, Name = "Album" }, null, _nodes);
        }

        public void Dispose()
        {
            // RawOnlyHidesTheJpgOfAPairInTheCurrentNode sets RawOnly through the pair manager.
            // Resetting the shared setting here makes later tests in the collection start from
            // ShowAll.
            SettingsProvider.DAMSettings.SelectedRawJpgPairDisplayOption = RawJpgPairDisplayOptions.ShowAll;
            _folder.Dispose();
        }

        [Fact]
        public void TheImagesTheCurrentNodePublishesFillTheGalleryAndRemovedOnesLeaveIt()
        {
            var first = _folder.Add("a.jpg", Noon);
            var second = _folder.Add("b.jpg", Noon);
            var gallery = _container.Resolve<DAMStorage>().GalleryImages;
            // Only the current node's announcements are expected to reach the gallery, so the
            // album is made current before anything is raised.
            _nodes.NodeNavigator.SetCurrentNode(_album);

            // Both models are published, so the gallery ends up with two entries.
            _album.RaiseGalleryImagesUpdated(new[] { first, second });
            Assert.Equal(2, gallery.Count);

            // Removing one of the two leaves exactly the other, and the gallery holds that same
            // instance rather than a copy.
            _album.RaiseGalleryImagesRemoved(new[] { first });
            Assert.Same(second, gallery.Values.Single());
        }

        [Fact]
        public async Task ImagesBoundToTheCurrentAlbumReachTheGalleryWhichKeepsItsMultiSelection()
        {
            var first = _folder.Add("a.jpg", Noon);
            var second = _folder.Add("b.jpg", Noon);
            var gallery = _container.Resolve<GalleryManager>();
            _nodes.NodeNavigator.SetCurrentNode(_album);

            // Binding images to the current album is expected to publish them to the gallery just
            // as the raised event did.
            await _album.BindImagesToNodeAsync(new List<IDAMImageModel> { first, second });
            // Both bound images are multi-selected before the third image arrives, so the test can
            // check that a later bind keeps that selection.
            gallery.AddImagesToMultiselectedCollection(new[] { first, second });
            await _album.BindImagesToNodeAsync(new List<IDAMImageModel> { _folder.Add("c.jpg", Noon) });

            Assert.Equal(3, _container.Resolve<DAMStorage>().GalleryImages.Count);
            // The selection is sorted by file name ("a.jpg" before "b.jpg") because its order
            // isn't part of what the test checks.
            Assert.Equal(new[] { first, second }, gallery.GetMultiselectedImageModels().OrderBy(x => x.GetFileName()));
        }

        [Fact]
        public void RawOnlyHidesTheJpgOfAPairInTheCurrentNode()
        {
            var raw = _folder.Add("IMG_0001.CR2", Noon);
            var jpg = _folder.Add("IMG_0001.JPG", Noon);
            var pairs = new RawJpgPairProcessor();
            // The two files share the base name IMG_0001 and the same capture time, so the
            // processor pairs them. The CR2 becomes the Raw side and the JPG becomes the
            // JpgWithRaw side.
            pairs.TryPair(raw);
            pairs.TryPair(jpg);
            _album.AddChildImageModels(new[] { raw, jpg });
            _nodes.NodeNavigator.SetCurrentNode(_album);
            // Under the default ShowAll option both sides of the pair are visible.
            Assert.Equal(2, _album.GetFilteredNodeImages().Count);

            // The option is changed through the pair manager the container resolves, and the
            // node's filtered images are expected to follow it.
            _container.Resolve<IRawJpgPairManager>().RawJpgPairDisplayOption = RawJpgPairDisplayOptions.RawOnly;

            Assert.Same(raw, _album.GetFilteredNodeImages().Single());
        }
    }
}
