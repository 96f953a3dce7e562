namespace Sydalin.DAM.Core.Managers
{
    using Common.Core.Helpers;
    using Common.Core.Interfaces;
    using Common.Infrastructure.ApplicationEnvironment;
    using Common.Infrastructure.Enums;
    using Common.Infrastructure.Extensions;
    using Common.Infrastructure.Interfaces;
    using Common.Infrastructure.Logics;
    using Common.Infrastructure.Mediators;
    using Common.Plugin;
    using Dialogs;
    using Helpers;
    using Infrastructure.Enums;
    using Interfaces;
    using Interfaces.Managers;
    using Models;
    using Mediators;
    using Services;
    using Settings;
    using Storages;
    using System.Collections.Generic;
    using System.Linq;
    using Unity;

    /// <summary>
    /// Encapsulates attributes managing flow.
    /// </summary>
    public class AttributesManager
    {
        private readonly DAMStorage _storage;
        private readonly INodeManager _nodeManager;
        private readonly IImagesManager _imagesManager;
        private readonly ITaskManager _taskManager;
        private readonly FileSystemManager _fileSystemManager;
        private readonly TrashDialog _trashDialog;
        private readonly IRawJpgPairManager _rawJpgPairManager;

        private readonly ImageModelEventsGroup _imageModelEvents;
        private readonly IDAMPanelsVisibilityManager _panelsVisibilityManager;

        /// <summary>
        /// Initializes a new instance of <see cref="AttributesManager"/>. Internal visibility.
        /// </summary>
        /// <param name="storage">The Sydalin.DAM storage.</param>
        /// <param name="nodeManager">The node manager.</param>
        /// <param name="imagesManager">The images manager.</param>
        /// <param name="taskManager">The task manager.</param>
        /// <param name="fileSystemManager">File system manager instance.</param>
        /// <param name="rawJpgPairManager">The rawJpg pairs manager instance.</param>
        internal AttributesManager(DAMStorage storage, INodeManager nodeManager, IImagesManager imagesManager, ITaskManager taskManager, FileSystemManager fileSystemManager, IRawJpgPairManager rawJpgPairManager)
        {
            _nodeManager = nodeManager.OrThrowIfNull(nameof(nodeManager));
            _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));
            _taskManager = taskManager.OrThrowIfNull(nameof(taskManager));
            _fileSystemManager = fileSystemManager.OrThrowIfNull(nameof(fileSystemManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _rawJpgPairManager = rawJpgPairManager.OrThrowIfNull(nameof(rawJpgPairManager));
            _imageModelEvents = IOContainer.Instance.Resolve<IEventMediatorContainer>().GetEvents<ImageModelEventsGroup>();
            _panelsVisibilityManager = IOContainer.Instance.Resolve<IDAMPanelsVisibilityManager>();
            _trashDialog = new TrashDialog();
        }

        /// <summary>
        /// Increases or decreases rating for current selected images.
        /// </summary>
        /// <param name="isIncrease">Indicates wheter we want to increase or decrease rating.</param>
        public void IncreaseOrDecreaseRate(bool isIncrease)
        {
            // Rating, color and flag changes act on the selection plus every paired image, so a
            // raw file and its bound jpg stay in step.
            var images = _rawJpgPairManager.GetMultiSelectedWithAllPairs(_storage?.MultiselectedModels);
            // Only images that can still move are stepped, keeping ratings within 0 to 5; an image
            // already at 5 is skipped on increase and one at 0 on decrease.
            var imageModels = images.Where(m => isIncrease ? m.Rating < 5 : m.Rating > 0).ToList();

            foreach (var item in imageModels)
            {
                // A 3-star image becomes 4 on increase or 2 on decrease, never more than one step
                // per call.
                var rate = isIncrease ? item.Rating + 1 : item.Rating - 1;
                item.SetRating(rate);
            }

            // The full list is persisted and announced, including images left unchanged at a
            // bound, so the whole selection reports a consistent state.
            _imagesManager.UpdateImagesRatingAttribute(images);
            RaiseImagesChanged(images);
        }

        /// <summary>
        /// Syncs the rating attribute for all selected images.
        /// </summary>
        /// <param name="rating">The rating.</param>
        public void SyncRatingAttributes(int rating)
        {
            var images = _rawJpgPairManager.GetMultiSelectedWithAllPairs(_storage?.MultiselectedModels);
            _imagesManager.SetImagesRatingAttribute(images, rating);
            RaiseImagesChanged(images);
        }

        /// <summary>
        /// Syncs the rating attribute for the specified image model.
        /// </summary>
        /// <param name="imageModel">The image model.</param>
        /// <param name="rating">The rating.</param>
        public void SyncRatingAttributes(IDAMImageModel imageModel, int rating)
        {
            var images = GetModelWithPair(imageModel);
            _imagesManager.SetImagesRatingAttribute(images, rating);
            RaiseImagesChanged(images);
        }

        /// <summary>
        /// Syncs the color attribute for all selected images.
        /// </summary>
        /// <param name="imageColor">The image color.</param>
        public void SyncColorAttributes(ImageColorType imageColor)
        {
            var images = _rawJpgPairManager.GetMultiSelectedWithAllPairs(_storage?.MultiselectedModels);
            _imagesManager.SetImagesColorAttribute(images, imageColor);
            RaiseImagesChanged(images);
        }

        /// <summary>
        /// Syncs the flag attribute.
        /// </summary>
        /// <param name="imageFlag">The image flag.</param>
        public void SyncFlagAttributes(ImageFlagType imageFlag)
        {
            var images = _rawJpgPairManager.GetMultiSelectedWithAllPairs(_storage?.MultiselectedModels);
            _imagesManager.SetImagesFlagAttribute(images, imageFlag);
            RaiseImagesChanged(images);
        }

        /// <summary>
        /// Syncs the flag attribute for the specified image model.
        /// </summary>
        /// <param name="imageModel">The image model.</param>
        /// <param name="imageFlag">The image flag.</param>
        public void SyncFlagAttributes(IDAMImageModel imageModel, ImageFlagType imageFlag)
        {
            var images = GetModelWithPair(imageModel);
            _imagesManager.SetImagesFlagAttribute(images, imageFlag);
            RaiseImagesChanged(images);
        }

        /// <summary>
        /// Syncs the trash attribute for current selected images.
        /// </summary>
        /// <param name="isTrashed">The flag indicating wether is trashed.</param>
        public void SyncTrashAttribute(bool isTrashed)
        {
            // Trash state uses the hidden pairs variant, so a paired file that is not shown is
            // trashed or restored together with its visible partner.
            var imageModels = _rawJpgPairManager.GetMultiSelectedWithHiddenPairs(_storage?.MultiselectedModels);
            _imagesManager.SetImagesTrashedAttribute(imageModels, isTrashed);

            // The trash date is stamped only when trashing; restoring leaves the stored date as it
            // was.
            if (isTrashed)
            {
                var currentTime = DateTimeHelper.GetTimeStamp();
                _imagesManager.SetImagesTrashedDateAttribute(imageModels, currentTime);
            }

            RaiseImagesChanged(imageModels);
            // When the new trash state no longer matches the node being viewed, the images leave
            // the current view; otherwise they belong to it and are added back.
            if (_nodeManager.NodeNavigator.IsCurrentNodeTrash != isTrashed)
            {
                _nodeManager.CurrentNode.RaiseImagesRemoved(imageModels, true);
            }
            else
            {
                _nodeManager.CurrentNode.AddChildImageModels(imageModels, true);
            }
        }

        /// <summary>
        /// Determines wheter we can recover images from trash folder.
        /// </summary>
        /// <returns><see cref="bool"/> indicating if we can recover images.</returns>
        public bool GetCanRecoverFromTrash()
        {
            return CanUseImagesInTrash();
        }

        /// <summary>
        /// Determines whether we can remoe choused images from lost edits.
        /// </summary>
        /// <returns>The flag indicating whether we can remove the selected images from lost edits.</returns>
        public bool CanRemoveFromLostEdits()
        {
            // Removal from lost edits is only offered while the lost edits node is open and
            // something is selected.
            return this.IsAnySelected() && _nodeManager.NodeNavigator.IsCurrentNodeLostEdits;
        }

        /// <summary>
        /// Gets a value indicating whether we can set the attribute for the selected images.
        /// </summary>
        /// <returns>The flag indicating whether we can set the attributes.</returns>
        public bool GetCanSetFlag()
        {
            return GetCanSetAttribute();
        }

        /// <summary>
        /// Determines wheter we can delete the current selected images from trash.
        /// </summary>
        /// <returns>The flag indicating wheter we can use the images.</returns>
        public bool GetCanDeleteFromTrash()
        {
            return CanUseImagesInTrash();
        }

        private bool CanUseImagesInTrash()
        {
            return IsAnySelected() && _nodeManager.NodeNavigator.IsCurrentNodeTrash;
        }

        /// <summary>
        /// Gets a value indicating whether we can set the attribute for the selected images.
        /// </summary>
        /// <returns>The flag indicating whether we can set the attributes.</returns>
        public bool GetCanSetColor()
        {
            return GetCanSetAttribute();
        }

        /// <summary>
        /// Gets a value indicating whether we can set the attribute for the selected images.
        /// </summary>
        /// <returns>The flag indicating whether we can set the attributes.</returns>
        public bool GetCanSetRating()
        {
            return GetCanSetAttribute();
        }

        /// <summary>
        /// Syncs the delete from trash attribute.
        /// </summary>
        public void SyncDeleteFromTrash()
        {
            // Nothing is removed unless the user confirms permanent deletion.
            if (_trashDialog.ConfirmDeleteForever())
            {
                var imageModels = _rawJpgPairManager.GetMultiSelectedWithHiddenPairs(_storage?.MultiselectedModels);
                this.RemoveImages(imageModels);
            }
        }

        /// <summary>
        /// Empties current trash.
        /// </summary>
        public void EmptyTrash()
        {
            if (_trashDialog.ConfirmDeleteForever())
            {
                // Emptying trash takes every image in the gallery, so it relies on the gallery
                // showing the trash node, which the can-empty check requires.
                var imageModels = _storage.GalleryImages.Values.ToList();
                this.RemoveImages(imageModels);
            }
        }

        /// <summary>
        /// Determines whether allows empty trash.
        /// </summary>
        /// <returns>A <see cref="bool"/> indicating whether we can empty trash.</returns>
        public bool GetCanEmptyTrash()
        {
            // Emptying is refused while search is visible, presumably because the gallery then
            // holds search results rather than the whole trash content.
            return !_panelsVisibilityManager.IsSearchVisible
                && _nodeManager.NodeNavigator.IsCurrentNodeTrash
                && _storage.GalleryImages.HasItems();
        }

        /// <summary>
        /// Determines whether allows move to trash.
        /// </summary>
        /// <returns>A <see cref="bool"/> indicating whether we can move to trash.</returns>
        public bool GetCanMoveToTrash()
        {
            // Moving to trash is blocked in lost edits, during search, in tools mode and in plugin
            // mode.
            return !_nodeManager.NodeNavigator.IsCurrentNodeLostEdits && this.IsAnySelected() && !_panelsVisibilityManager.IsSearchVisible &&
                   !NavigationManager.Instance.IsInToolsMode() && !PluginManager.Instance.IsPluginMode;
        }

        private bool GetCanSetAttribute()
        {
            // Attributes cannot be set on trashed images or in plugin mode.
            return IsAnySelected() && !_nodeManager.NodeNavigator.IsCurrentNodeTrash && !PluginManager.Instance.IsPluginMode;
        }

        private void RemoveImages(List<IDAMImageModel> imageModels)
        {
            // Images leave the in-memory catalog at once; the database removal and the move of
            // files to the recycle bin run later as a lowest-priority task.
            _imagesManager.RemoveImages(imageModels, true, true);
            _taskManager.Schedule(() =>
            {
                // Database rows are removed before files are moved, so a failing file move leaves
                // no catalog entry pointing at the images.
                _imagesManager.RemoveImagesFromDB(imageModels);
                this.MoveImagesToRecycleBin(imageModels);
            }, PriorityEnum.Lowest, SubPriorityEnum.Normal);
        }

        private void MoveImagesToRecycleBin(List<IDAMImageModel> imageModels)
        {
            var pathsList = imageModels.Select(x => x.GetImagePath());
            // The command is disposed once it has run, whether or not execution succeeds.
            using (var command = _fileSystemManager.CreateMoveFilesToRecycleBinCommand(pathsList))
            {
                command.Execute();
            }
        }

        private bool IsAnySelected()
        {
            // A null storage or an empty selection both count as nothing selected.
            return _storage?.MultiselectedModels.HasItems() == true;
        }

        private List<IDAMImageModel> GetModelWithPair(IDAMImageModel imageModel)
        {
            // An image without a bound partner yields a one-item list; otherwise the image and its
            // partner are changed together.
            if (!imageModel.TryGetBoundImage(out var boundImage))
            {
                return imageModel.ToSingleItemList();
            }

            return new List<IDAMImageModel>()
            {
                imageModel,
                boundImage
            };
        }

        private void RaiseImagesChanged(List<IDAMImageModel> imageModels)
        {
            _imageModelEvents.ImagesChanged.Push(imageModels);
        }
    }
}
