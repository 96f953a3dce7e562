using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums.FlipRotate;
using DBCoreWinWrapper;
using Sydalin.Core.Documents;
using Sydalin.Core.Storages;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Tests.Catalog;
using Sydalin.DAM.Tests.Gallery;
using Unity;
using Xunit;

namespace Sydalin.DAM.Tests.Adjustments
{
    /// <summary>
    /// Rotating, pasting and undoing edits of gallery images through the AdjustmentManager, image
    /// models and operation manager that the example's registrations build, over DBManagerFake
    /// or over the catalog database opened directly.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public sealed class AdjustmentManagerTests : System.IDisposable
    {
        private readonly GalleryFolder _folder = new GalleryFolder();
        private readonly IUnityContainer _container;
        private readonly DBManagerFake _db = new DBManagerFake(new DAMController(new TaskManager()));

        public AdjustmentManagerTests()
        {
            _container = SharedDamState.Registered(_folder.Folder, _db);
            // Undo and redo steps take the catalog and the preview manager from the program's
            // container, as the example registers them there.
            IOContainer.Instance.RegisterInstance<IDBManager>(_db);
            IOContainer.Instance.RegisterInstance(_container.Resolve<PreviewManager>());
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

        [Fact]
        public async Task UndoOfABatchRotateGivesEveryImageItsOldStateInMemoryAndInTheCatalog()
        {
            var catalog = OpenCatalog();
            var images = new[] { "a.jpg", "b.jpg", "c.jpg" }.Select(NewImage).ToList();
            var manager = _container.Resolve<AdjustmentManager>();
            var before = images.Select(x => x.CurrentState.Guid).ToList();
            var history = new StepsHistory();
            _container.Resolve<SydalinStorage>().CurrentImageDocument = new SydalinImageDocument(images[1].Guid, null, null) { HistoryService = history };

            // The rotation gives each image a new current state, in memory and in the catalog;
            // one undo takes all three back to the state they had, in both, and the document open
            // in the editor to that step.
            await manager.ChangeStateRotationAsync(images, RotateDirection.Right);
            Assert.Equal(images.Select(x => x.CurrentState.Guid), images.Select(x => catalog.GetImageCurrentState(x.DBImage)?.Guid));
            Assert.Empty(before.Intersect(images.Select(x => x.CurrentState.Guid)));

            _container.Resolve<IOperationManager>().Undo();

            Assert.True(SpinWait.SpinUntil(() => images.Select(x => x.CurrentState.Guid).SequenceEqual(before)
                && images.Select(x => catalog.GetImageCurrentState(x.DBImage)?.Guid).SequenceEqual(before) && !history.Steps.IsEmpty, 30000));
            Assert.Equal(new[] { before[1] }, history.Steps);
        }

        [Fact]
        public async Task ARotateOfTheImageOpenInTheEditorIsStoredInTheCatalog()
        {
            var catalog = OpenCatalog();
            var image = NewImage("a.jpg");
            var history = new StepsHistory();
            _container.Resolve<DAMStorage>().SelectedModel = image;
            _container.Resolve<SydalinStorage>().CurrentImageDocument = new SydalinImageDocument(image.Guid, null, null) { HistoryService = history };

            // The open document goes to the new step, and the catalog keeps it as the current state.
            await _container.Resolve<AdjustmentManager>().ChangeStateRotationAsync(new List<IDAMImageModel> { image }, RotateDirection.Right);

            Assert.Equal(new[] { image.CurrentState.Guid }, history.Steps);
            Assert.True(SpinWait.SpinUntil(() => catalog.GetImageCurrentState(image.DBImage)?.Guid == image.CurrentState.Guid, 30000));
        }

        [Fact]
        public async Task APasteOntoARotatedImageKeepsItsRotationAndIsNotOriginal()
        {
            var rotated = _folder.Add("a.jpg", DateTime.Now);
            var plain = _folder.Add("b.jpg", DateTime.Now);
            var manager = _container.Resolve<AdjustmentManager>();
            await manager.ChangeStateRotationAsync(new List<IDAMImageModel> { rotated }, RotateDirection.Right);
            var rotation = rotated.CurrentState;

            _container.Resolve<DAMStorage>().SelectedModel = plain;
            manager.CopyAdjustmentFromSelectedImage();
            await manager.PasteAdjustmentAsync(new List<IDAMImageModel> { rotated }, CancellationToken.None);

            // The paste makes a new state that keeps the target's orientation (6: turned right), so
            // it is an edit.
            Assert.Equal((6L, false), (rotated.CurrentState.ImageOrientation, rotated.CurrentState.IsOriginal));
            Assert.NotEqual(rotation.Guid, rotated.CurrentState.Guid);
        }

        [Fact]
        public async Task UndoAndRedoMoveAnImageBetweenItsEditStates()
        {
            var image = NewImage("a.jpg");
            var states = await image.GetImageStatesAsync();
            var operations = _container.Resolve<IOperationManager>();

            // Undo goes back to the edited state and redo forward again: neither adds an undo step
            // of its own, which would clear the redo.
            await image.SetCurrentStateAsync(new ImageStateArgs(states[0], true));
            operations.Undo();
            Assert.True(SpinWait.SpinUntil(() => image.CurrentState == states[1], 30000));
            operations.Redo();
            Assert.True(SpinWait.SpinUntil(() => image.CurrentState == states[0], 30000));
        }

        /// <summary>
        /// An image the ImagesManager adds to the catalog (in the default volume), with an original
        /// and an edited state, the edited one current.
        /// </summary>
        private IDAMImageModel NewImage(string fileName)
        {
            _folder.Add(fileName, DateTime.Now);
            var db = _container.Resolve<IDBManager>();
            var path = db.AddPath(new OSPath(_folder.Folder), new VolumeModel(new DBVolumeWrapper { Id = 1 }, true));
            var steps = new List<HistoryStepInfo>
            {
                new HistoryStepInfo { Guid = Guid.NewGuid().ToString(), StepName = "Original", IsOriginal = true },
                new HistoryStepInfo { Guid = Guid.NewGuid().ToString(), StepName = "Exposure" }
            };
            return _container.Resolve<IImagesManager>().CreateNewImage(Path.Combine(_folder.Folder, fileName), null,
                new FolderPathModel(db, null, path, null), steps, 1, null);
        }

        /// <summary>
        /// The history of an editor document, keeping the steps the document is moved to.
        /// </summary>
        private sealed class StepsHistory : HistoryService
        {
            public StepsHistory() : base(null)
            {
            }

            public ConcurrentQueue<string> Steps { get; } = new ConcurrentQueue<string>();

            public override Task ToStepAsync(ISydalinImageDocument document, IDeserializeSpecific<ISydalinImageDocument> deserializeSpecific,
                string stepId, CancellationToken cancellationToken)
            {
                Steps.Enqueue(stepId);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// The catalog database opened the way DBContext opens it, less its message boxes (WPF),
        /// and the library's DBManager over it in place of the fake.
        /// </summary>
        private DBReactorWrapper OpenCatalog()
        {
            var catalog = OpenedCatalog.Open(_container, _folder.Folder);
            _container.RegisterSingleton<IDBManager, DBManager>();
            IOContainer.Instance.RegisterInstance(_container.Resolve<IDBManager>());
            return catalog;
        }
    }
}
