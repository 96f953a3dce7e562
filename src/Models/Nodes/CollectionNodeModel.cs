/*
 * Represents a collection backed by a database filter wrapper, whose images can drop out and come
 * back as they are trashed, restored, lost or found. The constructor subscribes to the
 * trashed-changed aggregator event and to the lost-updated mediator event. Their handlers move
 * images between the node's image set and the _trashedImages and _lostImages sets, then raise the
 * base class change events. Renames run on a background task that executes the update-collection
 * command, and Dispose releases the lost-update subscription.
 */
namespace Sydalin.DAM.Core.Models.Nodes
{
	using Common.Infrastructure;
	using Common.Infrastructure.Enums;
	using Common.Infrastructure.Extensions;
    using Common.Infrastructure.Interfaces;
    using Common.Infrastructure.Logics;
	using DataModels;
	using DBCoreWinWrapper;
	using EventArgs;
	using ImageModels;
	using Infrastructure.Events.EventParams;
	using Sydalin.DAM.Core.Interfaces;
	using Mediators;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using Unity;
	using Infrastructure.Enums;
	using Enums;


	public class CollectionNodeModel : CatalogNodeModel, IDisposable
	{
		#region Events

		public event Action<CollectionNodeModel> CollectionCreated;

		#endregion

		#region Fields

		/// <summary>
		/// Images of this collection held out of the image set because they are trashed; an image
		/// found here when it is untrashed is added back.
		/// </summary>
		private readonly HashSet<IDAMImageModel> _trashedImages;
        /// <summary>
        /// Images recorded as lost; only images in this set are re-added when a lost-update reports
        /// them as no longer lost.
        /// </summary>
        private HashSet<IDAMImageModel> _lostImages;
	    private bool _disposed;
	    private readonly IEventSubscription _lostUpdateSubscription;
		#endregion

		#region Properties

		public override long Id => DBCollection?.Id ?? -1;

		public override NodeTypeEnum NodeType => NodeTypeEnum.Collection;

		internal DBFilterWrapper DBCollection { get; }

        public override string Name => DBCollection?.Name ?? string.Empty;

		#endregion

        protected override bool ShowChildImages => true;

		#region Constructors

		public CollectionNodeModel(DBFilterWrapper dbCollection, CatalogNodeModel parent, INodeManager nodeManager) : base(parent, nodeManager)
		{
	        _trashedImages = new HashSet<IDAMImageModel>();
            _lostImages = new HashSet<IDAMImageModel>();

            EventContainer.EventInstance.EventAggregator.GetEvent<DAMEvents.ImagesTrashedChanged>().Subscribe(OnImagesTrashed);
	        DBCollection = dbCollection.OrThrowIfNull(nameof(dbCollection));
            IEventMediatorContainer mediatorContainer = ApplicationEnvironment.IOContainer.Instance.Resolve<IEventMediatorContainer>();
            ImageModelEventsGroup modelEventsGroup = mediatorContainer.GetEvents<ImageModelEventsGroup>();

		    // The subscription is kept so that Dispose can release it.
		    _lostUpdateSubscription = modelEventsGroup.LostUpdated.Subscribe(OnImagesIsLostChanged);
		}
        #endregion

        public void RaiseCollectionCreated(CollectionNodeModel childCollection)
        {
            CollectionCreated?.Invoke(childCollection);
        }

		#region Overrides

		/// <summary>
		/// Method removes node from application cache and notify NodeManager that object has to be removed from file tree
		/// </summary>
		public override void Remove()
		{
			// The base call raises NodeRemoved with image-count refresh enabled, before the cache
			// and catalog removals that follow.
			base.Remove();

			RemoveFromCache();

			NodeManager.RemoveCollectionFromCatalog(this);
		}

	    public override void RemoveFromCache()
	    {
			NodeManager.RemoveCollectionFromCache(Id);

			// Recursing removes every collection in the subtree from the cache, not just this one.
			foreach (CatalogNodeModel child in Children)
			{
				child.RemoveFromCache();
			}
        }

		public override async Task BindImagesToNodeAsync(List<IDAMImageModel> images)
		{
			if (images != null)
			{
				await NodeManager.LinkImagesWithCollectionAsync(this, images.ToList()).ConfigureAwait(false);
			}
		}

		public override void UnbindImagesFromNode(List<IDAMImageModel> images)
		{
			if (images != null)
			{
				// Removes the images from this node and its children and raises ImagesRemoved
				// before each database link is dropped.
				RemoveImagesFromNode(images);

				foreach (var image in images)
				{
					NodeManager.RemoveImageFromCollection(image.DBImage, DBCollection);

					// Dropping the image here keeps a later untrash from adding it back to this
					// collection.
					_trashedImages.Remove(image);
				}
			}
		}

		public override void CreateChildNode()
		{
			CreateCollectionParameters createData = new CreateCollectionParameters(this, null);
			DamCommandMediator.NodeCommands.CreateCollection.Execute(createData);
		}

	    public override void AddToShortcuts(DBFavoriteAliasWrapper alias)
	    {
	        NodeManager.FavoriteShortcutsManager.AddToFavorites(this, alias);
	    }

	    public override void RemoveFromShortcuts()
	    {
	        NodeManager.FavoriteShortcutsManager.RemoveFromFavorites(this);
	    }

		public override bool GetIsDropAllowed()
		{
			return true;
		}

		protected override bool CanAddImage(IDAMImageModel imageModel)
		{
			// Rejecting trashed images is what routes them into _trashedImages rather than the
			// image set.
			return base.CanAddImage(imageModel) && !imageModel.IsTrashed;
		}

		#endregion

		#region Interlogic Event handlers

		/// <summary>
		/// Example: image A now trashed and present in Images goes to _trashedImages and
		/// removedImages, and image B untrashed and found in _trashedImages is added back. Removal
		/// and AddImage skip count updates, so RaiseImagesChanged updates the count once at the
		/// end.
		/// </summary>
		private void OnImagesTrashed(ImagesTrashedArgs args)
		{
            var argImages = args?.ImageModels;

            if (argImages == null)
	        {
	            return;
	        }

	        var addedImages = new List<IDAMImageModel>();
	        var removedImages = new List<IDAMImageModel>();

            foreach (var image in argImages)
            {
                // Images.Contains checks only this node's own images, although TryRemoveImage can
                // also search children.
                if (image.IsTrashed && Images.Contains(image))
                {
                    _trashedImages.Add(image);
                    removedImages.Add(image);
                    TryRemoveImage(image, true, false);
                }
                else if (!image.IsTrashed && _trashedImages.Contains(image))
                {
                    _trashedImages.Remove(image);

                    if (CanAddImage(image) && !ContainsImage(image))
                    {
                        AddImage(image);
                        addedImages.Add(image);
                    }
                }
            }

			RaiseImagesChanged(addedImages, removedImages, args.NeedToUpdateGallery);
		}

        private void OnImagesIsLostChanged(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            foreach (IDAMImageModel model in imageModels)
            {
                // The check runs before _lostImages is updated. For an image L recorded as lost
                // that now reports IsLost false, CanAddImage passes and L is still in the set, so
                // it is added, then removed from the set.
                if (CanAddImage(model) && !ContainsImage(model) && _lostImages.Contains(model))
                {
                    AddImage(model);
                    UpdateImagesCount();
                }

                if (model.IsLost)
                {
                    _lostImages.Add(model);
                }
                else
                {
                    _lostImages.Remove(model);
                }
            }
        }

		#endregion

		protected override IReadOnlyCollection<IDAMImageModel> TryAddImagesRange(IEnumerable<IDAMImageModel> images)
		{
			// Trashed and lost images are recorded before the base call drops them through
			// CanAddImage, so the handlers can restore them later.
			foreach (var image in images)
			{
				if (image != null)
				{
				    if (image.IsTrashed)
				    {
						_trashedImages.Add(image);
				    }
				    else if (image.IsLost)
                    {
                        _lostImages.Add(image);
                    }
				}
			}
			return base.TryAddImagesRange(images);
		}

		protected override Task<bool> CreateRenameTask(string newName)
		{
			// The name is changed and the update command executed on a thread-pool task; the
			// result is always true.
			return Task.Run(() =>
		    {
				DBCollection.Name = newName;

				DamCommandMediator.NodeCommands.UpdateCollection.Execute(DBCollection);

				return true;
			});
		}

        #region Dispose
        public void Dispose()
        {
            // The flag makes repeated calls, including the one from the finalizer, release the
            // subscription only once.
            if (_disposed)
            {
                return;
            }

            _lostUpdateSubscription.Dispose();
            GC.SuppressFinalize(this);

            _disposed = true;
        }

        ~CollectionNodeModel()
        {
            Dispose();
        }
        #endregion
    }
}
