/*
 * Represents a catalog node whose images come from a smart filter's query rather than from manual
 * binding. A constructor stores the database filter record (and, for default filters, a type and
 * select query), then calls Init, which subscribes to image-changed and new-image events. When a
 * select query is present, those events hand the images and this node to
 * NodeManager.UpdateIsImagesInQuery. UpdateQueryImages applies per-image in-query flags by adding
 * or removing images and raising one batch of events. Binding, child creation, shortcuts and
 * rename throw NotSupportedException. Visibility is stored through a favorite alias that may be
 * inherited from parent smart filters, and Dispose releases the event subscriptions.
 */
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Localizer.Helpers;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Managers.Nodes;
using Sydalin.DAM.Core.Properties;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sydalin.DAM.Core.Mediators;
using Unity;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class SmartFilterNodeModel : CatalogNodeModel, IDisposable
    {
        /// <summary>
        /// Set once Dispose has run, so repeated calls, including the one from the finalizer
        /// thread, return early; volatile makes the write visible across threads.
        /// </summary>
        private volatile bool _disposed;
        /// <summary>
        /// Both subscriptions are created only when Init finds a database record, and they are
        /// released in Dispose.
        /// </summary>
        private IEventSubscription _imagesChangedSubscription;
        private IEventSubscription _newImagesAddedSubscription;

        public DefaultSmartFiltersEnum SmartFilterType { get; }
        internal DBSmartFilterWrapper DBSmartFilter { get; }
        internal DBImageSelectWrapper SelectQuery { get; }
        protected override bool ShowChildImages => false;

        /// <summary>
        /// -1 stands for a node with no database record.
        /// </summary>
        public override long Id => DBSmartFilter?.Id ?? -1;

        public override NodeTypeEnum NodeType => NodeTypeEnum.SmartFilter;
        /// <summary>
        /// Name is the translated display text, while DBName keeps the stored text untranslated.
        /// </summary>
        public override string Name => DBSmartFilter?.Name.Translate() ?? string.Empty;
        public string Identifier => DBSmartFilter?.Identifier ?? string.Empty;

        public bool IsTrash => SmartFilterType == DefaultSmartFiltersEnum.Trash;

        /// <summary>
        /// Falls back to 0 when there is no record or no favorite alias.
        /// </summary>
        public virtual float Order => DBSmartFilter?.FavoriteAlias?.Order ?? default(float);
        public bool IsFavorite => DBSmartFilter?.FavoriteAlias?.IsFavorite ?? default(bool);
        /// <summary>
        /// Nodes that cannot be hidden are always visible; otherwise the alias's favorite flag
        /// decides, so a hideable node with no alias is hidden.
        /// </summary>
        public override bool IsVisible => !CanBeHidden || IsFavorite;
        public string DBName => DBSmartFilter?.Name ?? string.Empty;

        /// <summary>
        /// Used for records with no default type: the type is Unknown and SelectQuery stays null,
        /// so the event handlers never re-evaluate query membership for this node.
        /// </summary>
        public SmartFilterNodeModel(DBSmartFilterWrapper dbSmartFilter, CatalogNodeModel parent, INodeManager nodeManager)
            : this(parent, nodeManager)
        {
            SmartFilterType = DefaultSmartFiltersEnum.Unknown;
            DBSmartFilter = dbSmartFilter;
            Init();
        }

        public SmartFilterNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager,
            DBSmartFilterWrapper dbSmartFilter, DBImageSelectWrapper selectQuery)
            : this(parent, nodeManager)
        {
            SmartFilterType = type;
            DBSmartFilter = dbSmartFilter;
            SelectQuery = selectQuery;

            // Init runs last because it checks DBSmartFilter, which must already be assigned.
            Init();
        }

        /// <summary>
        /// Trashed images are refused even when the base rules would accept them.
        /// </summary>
        protected override bool CanAddImage(IDAMImageModel imageModel) => base.CanAddImage(imageModel) && !imageModel.IsTrashed;

        protected SmartFilterNodeModel(CatalogNodeModel parent, INodeManager nodeManager)
            : base(parent, nodeManager)
        { }

        public override bool GetIsDropAllowed()
        {
            return true;
        }

        /// <summary>
        /// Gives the node type followed by the default filter's id, for example "SmartFilter_" plus
        /// the id for Trash.
        /// </summary>
        public static string GetSmartFilterExtendedId(DefaultSmartFiltersEnum type)
        {
            return $"{NodeTypeEnum.SmartFilter}_"
                + $"{SmartFilterNodeManager.GetDefaultSmartFilterId(type)}";
        }

        public override void Remove()
        {
            // Only drops the node and its children from the cache; nothing here deletes the stored
            // filter.
            RemoveFromCache();
        }

        public override void RemoveFromCache()
        {
            // Children are evicted first, then this filter by its Id.
            foreach (CatalogNodeModel child in Children)
            {
                child.RemoveFromCache();
            }
            NodeManager.RemoveSmartFilterFromCache(Id);
        }

        /// <summary>
        /// A null list does nothing, while an empty list still raises one image-added event with no
        /// images. Each image is added only if CheckImageCondition accepts it and TryAddImage
        /// succeeds.
        /// </summary>
        public void AddImagesToFilter(List<IDAMImageModel> models)
        {
            if (null != models)
            {
                var relatedImages = new List<IDAMImageModel>();
                foreach (var model in models)
                {
                    if (CheckImageCondition(model)
                        && TryAddImage(model, false))
                    {
                        relatedImages.Add(model);
                    }
                }

                RaiseImageAdded(relatedImages, true, true);
            }
        }

        protected void Init()
        {
            if (null != DBSmartFilter)
            {
                // The event groups are resolved from the application container on each Init call.
                ImageModelEventsGroup events = ApplicationEnvironment.IOContainer.Instance.Resolve<IEventMediatorContainer>()
                    .GetEvents<ImageModelEventsGroup>();
                _imagesChangedSubscription = events.ImagesChanged.Subscribe(OnImagesChanged);
                _newImagesAddedSubscription = events.NewImagesAdded.Subscribe(OnNewImagesAdded);
            }
        }

        /// <summary>
        /// Each call runs its update in its own task, so calls made close together update at the
        /// same time. The base update is not thread safe; Recently Added fills its children one
        /// update at a time.
        /// </summary>
        /// <param name="queryImageDataModels"></param>
        public virtual void UpdateQueryImagesAsync(IEnumerable<QueryImageDataModel> queryImageDataModels)
        {
#pragma warning disable 4014
            // Not awaited, so the caller returns at once; the out lists are discarded because the
            // added and removed events already report them.
            Task.Run(() =>
#pragma warning restore 4014
            {
                UpdateQueryImages(queryImageDataModels, out var addedImages, out var removedImages);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Flagged images go to TryAddImage and unflagged ones to TryRemoveImage, and only
        /// successful calls are collected. For example, with A flagged and B unflagged, if both
        /// calls succeed then A is reported as added and B as removed. The images count is then
        /// updated once for the whole batch.
        /// </summary>
        protected virtual void UpdateQueryImages(IEnumerable<QueryImageDataModel> queryImageDataModels, out List<IDAMImageModel> addedImages, out List<IDAMImageModel> removedImages)
        {
            addedImages = new List<IDAMImageModel>();
            removedImages = new List<IDAMImageModel>();

            foreach (var queryImageDataModel in queryImageDataModels)
            {
                IDAMImageModel image = queryImageDataModel.Image;
                if (queryImageDataModel.IsInQuery)
                {
                    if (TryAddImage(image, false))
                    {
                        addedImages.Add(image);
                    }
                }
                else
                {
                    if (TryRemoveImage(image, true, false))
                    {
                        removedImages.Add(image);
                    }
                }
            }

            // run this only if there's anything to be updated
            if (addedImages.HasItems() || removedImages.HasItems())
            {
                RaiseImageAdded(addedImages);
                RaiseImagesRemoved(removedImages, false);
                UpdateImagesCount();
            }
        }

        /// <summary>
        /// Try to add images to the current node.
        /// </summary>
        /// <param name="images"></param>
        /// <returns></returns>
        protected override IReadOnlyCollection<IDAMImageModel> TryAddImagesRange(IEnumerable<IDAMImageModel> images)
        {
            return base.TryAddImagesRange(images);
        }

        /// <summary>
        /// <see cref="SmartFilterNodeManager"/> binds images automatically.
        /// </summary>
        /// <param name="images"></param>
        /// <returns></returns>
        public override Task BindImagesToNodeAsync(List<IDAMImageModel> images)
        {
            // Membership comes only from the query, so manual binding and unbinding are refused.
            throw new NotSupportedException();
        }

        public override void UnbindImagesFromNode(List<IDAMImageModel> images)
        {
            throw new NotSupportedException();
        }

        public override void CreateChildNode()
        {
            // Smart filters have no user-created children, shortcuts or rename, so these
            // operations throw as well.
            throw new NotSupportedException();
        }

        public override void AddToShortcuts(DBFavoriteAliasWrapper alias)
        {
            throw new NotSupportedException();
        }

        public override void RemoveFromShortcuts()
        {
            throw new NotSupportedException();
        }

        protected override Task<bool> CreateRenameTask(string newName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Hook for derived filters; AddImagesToFilter uses it, and the default accepts every
        /// image.
        /// </summary>
        protected virtual bool CheckImageCondition(IDAMImageModel imageModel)
        {
            return true;
        }

        /// <summary>
        /// Images removed elsewhere are dropped from this node too; empty or null collections are
        /// skipped.
        /// </summary>
        protected override void OnImagesRemoved(ImagesRemovedArgs imagesRemovedArgs)
        {
            var removedImages = imagesRemovedArgs.ImageModels;
            if (removedImages.HasItems())
            {
                RemoveImages(removedImages, false, true);
            }
        }

        private void OnImagesChanged(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            // Only nodes with a select query re-evaluate membership when images change.
            if (null != SelectQuery)
            {
                NodeManager.UpdateIsImagesInQuery(imageModels, this);
            }

        }

        /// <summary>
        /// Virtual so that derived filters can handle newly imported images differently.
        /// </summary>
        protected virtual void OnNewImagesAdded(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            if (null != SelectQuery)
            {
                NodeManager.UpdateIsImagesInQuery(imageModels, this);
            }
        }

        /// <summary>
        /// Walks up through parents that are smart filters until one has an alias. It returns null
        /// as soon as a parent that is not a smart filter is reached.
        /// </summary>
        public virtual DBFavoriteAliasWrapper GetFavoriteAlias()
        {
            DBFavoriteAliasWrapper alias = DBSmartFilter?.FavoriteAlias;
            if (null == alias)
            {
                if (!(Parent is SmartFilterNodeModel parent))
                {
                    return null;
                }

                alias = parent.GetFavoriteAlias();
            }
            return alias;
        }

        /// <summary>
        /// Calls on nodes that cannot be hidden are ignored. Hiding a node may hide the one the
        /// user is viewing, so hiding triggers the selection check.
        /// </summary>
        public override void ChangeVisibility(bool isVisible)
        {
            if (CanBeHidden)
            {
                NodeManager.FavoriteShortcutsManager.SetIsVisible(GetFavoriteAlias(), isVisible);
                RaiseVisibilityChanged(isVisible);
                if (!isVisible)
                {
                    CheckIfSelectedNodeIsHidden();
                }
            }
        }

        protected void CheckIfSelectedNodeIsHidden()
        {
            // Climbs from the current node toward the root, stopping below it. For example, if the
            // current node's parent was just hidden, the second step sees IsVisible false and
            // navigates to the all-photos collection.
            CatalogNodeModel node = NodeManager.CurrentNode;
            while (node != null && !node.IsParentRoot)
            {
                if (!node.IsVisible)
                {
                    NavigateAllPhotosCollection();
                    break;
                }
                node = node.Parent;
            }
        }

        public void Dispose()
        {
            // Dispose is idempotent, and SuppressFinalize stops the finalizer from repeating the
            // work.
            if (_disposed)
            {
                return;
            }

            _newImagesAddedSubscription?.Dispose();
            _imagesChangedSubscription?.Dispose();

            _disposed = true;

            GC.SuppressFinalize(this);
        }

        ~SmartFilterNodeModel()
        {
            // Releases the event subscriptions for nodes that were never disposed explicitly.
            Dispose();
        }
    }
}
