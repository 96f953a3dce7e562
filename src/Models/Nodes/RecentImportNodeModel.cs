/*
 * Represents one import batch under RecentAddedNodeModel, identified by its import index and named
 * by the latest import time among its images. It listens to the parent's ImagesAdded and
 * ImagesRemoved events. Added images with a matching ImportIndex are taken in, removed images are
 * dropped, and the node removes itself once it is empty. Rename, binding, shortcut and
 * child-creation operations throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class RecentImportNodeModel : SmartFilterNodeModel
    {
        private readonly string _dateTimeFormat;
        /// <summary>
        /// The latest local import time seen so far. It only moves forward, and Name is formatted
        /// from it.
        /// </summary>
        private DateTimeOffset _importDate;

        public int ImportIndex { get; private set; }

        public event Action RecentImportNodeRemoved;

        /// <summary>
        /// Id equals the import index, which RecentAddedNodeModel uses to find its children and to
        /// pick the lowest one.
        /// </summary>
        public override long Id => ImportIndex;

        public override string Name => _importDate.ToString(_dateTimeFormat, CultureInfo.CurrentCulture);

        public override Common.Infrastructure.Enums.NodeTypeEnum NodeType => Common.Infrastructure.Enums.NodeTypeEnum.TimeStamp;

        protected override bool ShowChildImages => false;

        internal RecentImportNodeModel(int importIndex, RecentAddedNodeModel parent, INodeManager nodeManager)
            : base(parent, nodeManager)
        {
            // ApplicationHelper.IsChinese chooses between two display formats for Name, which is
            // formatted with the current culture.
            _dateTimeFormat = ApplicationHelper.IsChinese ? "yyyy年M月d日 tth:mm" : "dd MMM yyyy, HH:mm";
            ImportIndex = importIndex;

            // Remove undoes these subscriptions, so a detached child stops handling the parent's
            // events.
            parent.ImagesAdded += OnImagesAdded;
            parent.ImagesRemoved += OnImagesRemoved;
        }

        public override void Remove()
        {
            if (Parent is RecentAddedNodeModel parent)
            {
                parent.ImagesAdded -= OnImagesAdded;
                parent.ImagesRemoved -= OnImagesRemoved;
            }
            // RecentImportNodeRemoved is raised only after the node has been detached from its
            // parent.
            Parent.RemoveChild(this);
            RecentImportNodeRemoved?.Invoke();
        }

        public override void CreateChildNode()
        {
            throw new NotSupportedException();
        }

        public override void AddToShortcuts(DBFavoriteAliasWrapper alias)
        {
            throw new NotSupportedException();
        }

        public override Task BindImagesToNodeAsync(List<IDAMImageModel> images)
        {
            throw new NotSupportedException();
        }

        public override void UnbindImagesFromNode(List<IDAMImageModel> images)
        {
            throw new NotSupportedException();
        }

        public override void RemoveFromCache()
        {
            throw new NotSupportedException();
        }

        protected override Task<bool> CreateRenameTask(string newName)
        {
            throw new NotSupportedException();
        }

        protected override void RaiseImageAdded(IReadOnlyCollection<IDAMImageModel> addedImages, bool updateGallery = true, bool updateImagesCount = true)
        {
            base.RaiseImageAdded(addedImages, updateGallery, updateImagesCount);

            _importDate = UpdateImportDate(addedImages.ToArray(), _importDate);
        }

        private void OnImagesAdded(IReadOnlyCollection<IDAMImageModel> images)
        {
            // The parent raises all of its additions, so only images with this node's import index
            // are taken.
            var importImages = images.Where(x => x.ImportIndex == ImportIndex).ToList();

            TryAddImagesRange(importImages);

            _importDate = UpdateImportDate(importImages.ToArray(), _importDate);

            UpdateImagesCount();
        }

        private void OnImagesRemoved(IReadOnlyCollection<IDAMImageModel> images)
        {
            var removedImages = RemoveFromRecentImportedImages(images);

            // An empty node removes itself and skips the date update and the removal event.
            if (!Images.Any())
            {
                Remove();
                return;
            }

            if (removedImages.Any())
            {
                // The date is recomputed from the remaining images but still cannot move earlier
                // than the current value.
                _importDate = UpdateImportDate(Images.ToArray(), _importDate);
                RaiseImagesRemoved(images, true);
            }
        }

        private IList<IDAMImageModel> RemoveFromRecentImportedImages(IReadOnlyCollection<IDAMImageModel> images)
        {
            var removedImages = new List<IDAMImageModel>();

            foreach (var image in images)
            {
                if (TryRemoveImage(image, fromAllChildNodes: true, updateImagesCount: false))
                {
                    removedImages.Add(image);
                }
            }

            if (removedImages.HasItems())
            {
                UpdateImagesCount();
            }
            return removedImages;
        }

        /// <summary>
        /// Takes the latest ImportDate in local time and keeps whichever of it and current is
        /// later. For example, current 10:00 with images at 09:30 and 10:15 gives 10:15, while
        /// images only at 09:30 keep 10:00. A rename is raised for any non-empty array, even when
        /// the date is unchanged. An empty array returns current as it is.
        /// </summary>
        private DateTimeOffset UpdateImportDate(IDAMImageModel[] models, DateTimeOffset current)
        {
            if (models.Any())
            {
                var lastAddedImageCreationDate = models.Max(x => x.ImportDate.ToLocalTime());
                lastAddedImageCreationDate = lastAddedImageCreationDate > current ? lastAddedImageCreationDate : current;
                RaiseNodeRenamed();
                return lastAddedImageCreationDate;
            }

            return current;
        }
    }
}
