/*
 * Tests ImagesManager over a fake database, with image models it creates itself from JPEG files in
 * a temporary folder. The constructor builds the manager from its own event mediators, the shared
 * EventAggregator instance and a path model over the folder. NewImage writes a file and has the
 * manager create a model for it. Record and RecordRemoved subscribe before each call under test,
 * so the tests can count the events that were announced. The tests cover setting ratings, flags
 * and colours, trashing and recovering, and ValidateImages deciding that a missing file is lost,
 * removed, found again or left unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Core.DataModels.History;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Infrastructure.Interfaces;
using Common.Native.Helpers;
using DBCoreWinWrapper;
using Prism.Events;
using Sydalin.Core.Storages;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Documents;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Infrastructure.Interfaces;
using Sydalin.DAM.Tests.Catalog;
using Sydalin.DAM.Tests.Gallery;
using Xunit;

namespace Sydalin.DAM.Tests.Images
{
    /// <summary>
    /// ImagesManager over DBManagerFake, with image models it creates itself on JPEG files of a
    /// temp folder: ratings, flags and colours, the trash, and lost edits.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public sealed class ImagesManagerTests : IDisposable
    {
        /// <summary>
        /// Only the files this folder writes are used. Its own fake database and models aren't
        /// given to the manager.
        /// </summary>
        private readonly GalleryFolder _folder = new GalleryFolder();
        /// <summary>
        /// A second fake database, separate from the folder's. The manager and the path model both
        /// use this one.
        /// </summary>
        private readonly DBManagerFake _db = new DBManagerFake(new DAMController(new TaskManager()));
        private readonly DAMStorage _storage = new DAMStorage();
        private readonly ImageModelEventsGroup _events;
        private readonly ImagesManager _manager;
        private readonly FolderPathModel _pathModel;

        public ImagesManagerTests()
        {
            var mediators = new EventMediatorContainer();
            // The attribute events are taken from the same mediator container the manager
            // receives, so Record sees what the manager raises.
            _events = mediators.GetEvents<ImageModelEventsGroup>();
            _manager = new ImagesManager(_db, _storage, new PathManager(_storage, _db, new DeviceNotificationListener()),
                new ExifLoader(), new OperationManager(), new DAMPathsProvider(_folder.Folder), mediators, EventAggregator.Instance,
                new ImageModelToDocumentBridge(new SydalinStorage(), new ImageLoader()));
            // The folder is registered in the manager's database, and every image NewImage creates
            // is placed under this path model.
            _pathModel = new FolderPathModel(_db, null, _db.AddPath(new OSPath(_folder.Folder), null), null);
        }

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public void RatingFlagAndColourAreSetOnEveryImageAndEachChangeIsAnnounced()
        {
            var images = new List<IDAMImageModel> { NewImage("a.jpg"), NewImage("b.jpg") };
            var ratings = Record(_events.RatingUpdated);
            var flags = Record(_events.FlagUpdated);
            var colours = Record(_events.ColorUpdated);

            // Each setter is called once for both images, and one event is expected per image that
            // changes.
            _manager.SetImagesRatingAttribute(images, 4);
            _manager.SetImagesFlagAttribute(images, ImageFlagType.Reject);
            _manager.SetImagesColorAttribute(images, ImageColorType.Green);

            Assert.All(images, x => Assert.Equal((4, ImageFlagType.Reject, ImageColorType.Green), (x.Rating, x.ImageFlag, x.ColorType)));
            // The record's stored attributes are checked too. The test expects Reject to be stored
            // as 2 and Green as 3.
            Assert.All(images, x => Assert.Equal((4, 2, 3), (x.DBImage.UserAttributes.Rating, x.DBImage.UserAttributes.Marker, x.DBImage.UserAttributes.Color)));
            Assert.Equal(new[] { 4, 4 }, ratings);
            Assert.Equal(new List<ImageFlagType> { ImageFlagType.Reject, ImageFlagType.Reject }, flags);
            Assert.Equal(new List<ImageColorType> { ImageColorType.Green, ImageColorType.Green }, colours);
        }

        [Fact]
        public void AValueAnImageAlreadyHasIsNotAnnouncedAgain()
        {
            var a = NewImage("a.jpg");
            var images = new List<IDAMImageModel> { a, NewImage("b.jpg") };
            // Image "a" is given the values in advance, before any recording starts.
            _manager.SetImagesRatingAttribute(new List<IDAMImageModel> { a }, 2);
            _manager.SetImagesFlagAttribute(new List<IDAMImageModel> { a }, ImageFlagType.Pick);
            _manager.SetImagesColorAttribute(new List<IDAMImageModel> { a }, ImageColorType.Blue);
            var ratings = Record(_events.RatingUpdated);
            var flags = Record(_events.FlagUpdated);
            var colours = Record(_events.ColorUpdated);

            _manager.SetImagesRatingAttribute(images, 2);
            _manager.SetImagesFlagAttribute(images, ImageFlagType.Pick);
            _manager.SetImagesColorAttribute(images, ImageColorType.Blue);

            // Only "b" changes, so each event arrives once. Image "a" already had these values and
            // isn't announced again.
            Assert.Equal(new[] { 2 }, ratings);
            Assert.Equal(new List<ImageFlagType> { ImageFlagType.Pick }, flags);
            Assert.Equal(new List<ImageColorType> { ImageColorType.Blue }, colours);
        }

        [Fact]
        public void TrashingMarksAndDatesTheImagesAndRecoveringKeepsTheDate()
        {
            var images = new List<IDAMImageModel> { NewImage("a.jpg"), NewImage("b.jpg") };
            var published = new List<ImagesTrashedArgs>();
            // EventAggregator.Instance is shared between tests, so only events that involve this
            // test's images are kept.
            EventAggregator.Instance.GetEvent<DAMEvents.ImagesTrashedChanged>().Subscribe(x =>
            {
                if (x.ImageModels.Intersect(images).Any())
                {
                    published.Add(x);
                }
            });

            _manager.SetImagesTrashedAttribute(images, true);
            // Setting the trashed date doesn't publish anything. The single event published so far
            // came from the trashed flag.
            _manager.SetImagesTrashedDateAttribute(images, 1700000000);

            Assert.All(images, x => Assert.Equal((true, 1700000000L), (x.IsTrashed, x.TrashedDate)));
            Assert.All(images, x => Assert.Equal((true, 1700000000L), (x.DBImage.UserAttributes.Trash, x.DBImage.UserAttributes.TrashedDate)));
            Assert.Single(published);
            Assert.Equal(images, published[0].ImageModels);
            // The trash event is expected not to ask for a gallery update.
            Assert.False(published[0].NeedToUpdateGallery);

            _manager.SetImagesTrashedAttribute(images, false);

            // Recovering clears the flag but leaves the trashed date as it was, and it publishes a
            // second event.
            Assert.All(images, x => Assert.Equal((false, 1700000000L), (x.IsTrashed, x.TrashedDate)));
            Assert.Equal(2, published.Count);
        }

        [Fact]
        public void AMissingEditedImageBecomesLostAnUneditedOneIsRemovedAndAReturningFileIsFound()
        {
            var edited = NewImage("edited.jpg", true);
            var plain = NewImage("plain.jpg");
            var lostUpdates = Record(_events.LostUpdated);
            var removed = RecordRemoved(plain);
            // The history steps (an original plus one edit) are what make this image count as
            // edited.
            Assert.True(edited.GetImageWasEdited());
            File.Delete(edited.GetImagePath());
            File.Delete(plain.GetImagePath());

            // Both files are gone. The edited image is expected to be kept as lost, and the plain
            // one to be removed.
            _manager.ValidateImages(null, new[] { edited, plain }, CancellationToken.None);

            Assert.True(edited.IsLost);
            // The lost image stays findable by its file through the lost-image lookup in the image
            // cache.
            Assert.True(_storage.ImageCache.TryGetLostImageByFileInfo(new FileInfo(edited.GetImagePath()), out var lost));
            Assert.Same(edited, lost);
            Assert.Equal(new[] { edited }, lostUpdates.Single());
            Assert.True(plain.IsRemoved);
            // A removed image is dropped from the cache, so looking it up by its Guid fails.
            Assert.False(_storage.ImageCache.TryGetImageModelByGuid(plain.Guid, out _));
            Assert.Single(removed);

            // The file is written again under the same name. The model this returns is discarded.
            _folder.Add("edited.jpg", DateTime.Now);
            // Validating again finds the file, clears the lost flag and files the image back under
            // the normal lookup, which raises a second lost-state event.
            _manager.ValidateImages(null, new[] { edited }, CancellationToken.None);

            Assert.False(edited.IsLost);
            Assert.True(_storage.ImageCache.TryGetImageByFileInfo(new FileInfo(edited.GetImagePath()), out var found));
            Assert.Same(edited, found);
            Assert.Equal(2, lostUpdates.Count);
        }

        [Fact]
        public void AnOpenImageIsKeptAsLostAndNothingChangesForAnUnreachableFolderOrACancelledCheck()
        {
            var opened = NewImage("opened.jpg");
            // An image that is open is kept as lost when its file disappears, even though it has
            // no edits.
            opened.SetOpened(true);
            File.Delete(opened.GetImagePath());
            _manager.ValidateImages(null, new[] { opened }, CancellationToken.None);
            Assert.True(opened.IsLost);

            var plain = NewImage("plain.jpg");
            File.Delete(plain.GetImagePath());
            // With a token that is already cancelled, ValidateImages changes nothing, so the
            // missing file doesn't remove the image.
            _manager.ValidateImages(null, new[] { plain }, new CancellationToken(true));
            Assert.False(plain.IsRemoved);

            // The whole folder is moved away, so validation sees a folder it can't reach rather
            // than a missing file. The folder is moved back before the assertions so Dispose can
            // delete it.
            Directory.Move(_folder.Folder, _folder.Folder + "-away");
            _manager.ValidateImages(null, new[] { plain }, CancellationToken.None);
            Directory.Move(_folder.Folder + "-away", _folder.Folder);

            // When the folder can't be reached, the image is only marked as having an inaccessible
            // path. It is neither lost nor removed and stays in the cache.
            Assert.False(plain.IsRemoved || plain.IsLost);
            Assert.False(plain.GetIsPathAccessible());
            Assert.True(_storage.ImageCache.TryGetImageModelByGuid(plain.Guid, out _));
        }

        private IDAMImageModel NewImage(string fileName, bool edited = false)
        {
            // GalleryFolder writes the 4 by 4 JPEG, and its model is discarded. The manager builds
            // its own model for the same file.
            _folder.Add(fileName, DateTime.Now);
            // Edited images get a two-step history, an original plus one edit. Other images get no
            // history at all.
            var steps = edited
                ? new List<HistoryStepInfo>
                {
                    new HistoryStepInfo { Guid = Guid.NewGuid().ToString(), StepName = "Original", IsOriginal = true },
                    new HistoryStepInfo { Guid = Guid.NewGuid().ToString(), StepName = "Exposure" }
                }
                : null;
            return _manager.CreateNewImage(Path.Combine(_folder.Folder, fileName), null, _pathModel, steps, 1, null);
        }

        /// <summary>
        /// Collects each value the event sends. The returned list fills in as events are raised, so
        /// the test must call this before the action it records.
        /// </summary>
        private static List<T> Record<T>(IEventMediatorEvent<T> mediatorEvent)
        {
            var values = new List<T>();
            mediatorEvent.Subscribe(values.Add);
            return values;
        }

        private static List<ImagesRemovedArgs> RecordRemoved(IDAMImageModel image)
        {
            var values = new List<ImagesRemovedArgs>();
            // ImagesRemoved is published on the shared aggregator, so only events that include the
            // given image are kept.
            EventAggregator.Instance.GetEvent<DAMEvents.ImagesRemoved>().Subscribe(x =>
            {
                if (x.ImageModels.Contains(image))
                {
                    values.Add(x);
                }
            });
            return values;
        }
    }
}
