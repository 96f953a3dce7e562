namespace Sydalin.DAM.Core.Models.Nodes
{
	using Common.Infrastructure.Common.Collections;
	using DataModels;
	using EventArgs;
	using Filtering;
	using Filtering.ImagesFilters;
	using Infrastructure.DataModels;
	using Infrastructure.Enums;
	using Settings;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Threading.Tasks;
    using Common.Infrastructure.Enums;
    using Common.Infrastructure.Extensions;
    using Common.Infrastructure.Logics;
    using Common.Infrastructure.Mediators;
    using DBCoreWinWrapper;
	using Enums;
	using ImageModels;
	using Infrastructure.DataModels.NodeDataModels;
	using Sydalin.DAM.Core.Interfaces;
	using Mediators;
	using ValueConverters;

    /// <summary>
    /// CatalogNodeModel is an abstraction that represents a DAM node in model view. It can represent a directory, catalog, collection or smart collection
    /// </summary>
    public abstract class CatalogNodeModel
	{
		#region Events

        /// <summary>
        /// Event occurs when node images were changed
        /// </summary>
        public event Action ImagesCountUpdated;

        /// <summary>
        /// Event occurs when new child nodes were added
        /// </summary>
        public event Action<IReadOnlyCollection<CatalogNodeModel>>  ChildrenAdded;

        /// <summary>
        /// Event occurs when temporal parent of the node was changed
        /// </summary>
        public event Action<CatalogNodeModel> ParentChanged;

        /// <summary>
        /// Event occurs when node was renamed
        /// </summary>
        public event Action<string> NodeRenamed;

        /// <summary>
        /// Event occurs when node's title was changed
        /// </summary>
        public event Action<string> TitleChanged;

        /// <summary>
        /// This event occurs when the All Img count of a collection becomes zero.
        /// This event is used in Remove Collection to close any preview open from the collection
        /// </summary>
        public event Action<CatalogNodeModel> AllImagesRemoved;

        /// <summary>
        /// Event occurs when node was removed
        /// </summary>
        public event Action<NodeRemovedArgs> NodeRemoved;

        /// <summary>
        /// Event occurs when child node was removed
        /// </summary>
        public event Action<CatalogNodeModel> ChildRemoved;

        /// <summary>
        /// Event occurs when images were added to node
        /// </summary>
        public event Action<IReadOnlyCollection<IDAMImageModel>> ImagesAdded;

        /// <summary>
        /// Event occurs when images were removed from node
        /// </summary>
        public event Action<IReadOnlyCollection<IDAMImageModel>> ImagesRemoved;

        public event Action<string> NodeRenameOperationStarted;
        public event Action NodeRenameStarted;

        /// <summary>
        /// This event will occur when the node's visibility changed
        /// </summary>
        public event Action<bool> VisibilityChanged;

        /// <summary>
        /// Event raise when node need to show images inline
        /// </summary>
        public event Action NodeSelected;

        #endregion

        #region Fields

        /// <summary>
        /// Collection of child nodes, represents nodes tree structure
        /// </summary>
        private readonly ConcurrentList<CatalogNodeModel> _children;

        /// <summary>
        /// This node's own images; child nodes' images are not stored here.
        /// </summary>
        private readonly CatalogNodeImages _images;

        /// <summary>
        /// Filter of node's images
        /// </summary>
        private CatalogNodeImagesSingleFilter _imagesFilter;

        #endregion

        #region Properties

        #region Abstraction

        /// <summary>
        /// DamCommandMediator instance
        /// </summary>
        protected IDAMCommandMediatorContainer DamCommandMediator { get; private set; }

        /// <summary>
        /// Node manager object instance
        /// </summary>
        protected INodeManager NodeManager { get; }

        /// <summary>
        /// Node unique identifier
        /// </summary>
        public abstract long Id { get; }

        /// <summary>
        /// Node text in File tree
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Node text in Catalog header
        /// </summary>
        public virtual string Title => Name;

        /// <summary>
        /// Indicates depending on node type whether it could be hidden, e.g. catalogs and directories can be hidden while collections can't
        /// </summary>
        public virtual bool CanBeHidden => false;

        /// <summary>
        /// Node which is root in node tree structure
        /// </summary>
        public bool IsRootNode => Parent == null;

        /// <summary>
        /// Node which has root node in node tree structure as parent
        /// </summary>
        public bool IsParentRoot => Parent == NodeManager.RootFolder;

        /// <summary>
        /// Represents selection status of node
        /// </summary>
        public bool IsSelected => this == NodeManager.CurrentNode;

        /// <summary>
        /// Indicates node visibility in tree
        /// </summary>
        public virtual bool IsVisible => true;

        /// <summary>
        /// Indicates images which returned by node could be draggable
        /// </summary>
        public virtual bool CanDragImages => true;

        /// <summary>
        /// All nodes directly attached to the node in a read only manner
        /// </summary>
        public IConcurrentReadOnlyCollection<CatalogNodeModel> Children => _children;

        /// <summary>
        /// Images of the node after all filtering applied
        /// </summary>
        public virtual CatalogNodeImagesFilter ImagesFilter => _imagesFilter ?? (_imagesFilter = new CatalogNodeImagesSingleFilter(SettingsProvider.DAMSettings, ExtendedId));

        #endregion

        /// <summary>
        /// Node extended unique identifier needed if node was cloned, hence it is different from Id of the original node
        /// </summary>
        public string ExtendedId => NodeIdGenerator.GetId(this);

        /// <summary>
        /// Parent node in file slide tree structure
        /// </summary>
        public CatalogNodeModel Parent { get; protected set; }

        /// <summary>
        /// Node images regardless to images from child nodes
        /// </summary>
        public IReadOnlyCollection<IDAMImageModel> Images => _images;

        #endregion


		/// <summary>
		/// Method is invoked when node was renamed
		/// </summary>
		public virtual void RaiseNodeRenamed()
		{
			NodeRenamed?.Invoke(Name);
			// Title defaults to Name, so a rename also changes the title.
			RaiseTitleChanged();
		}

		/// <summary>
		/// Method is invoked when node's title was changed
		/// </summary>
		public virtual void RaiseTitleChanged()
		{
			TitleChanged?.Invoke(Title);
		}

		/// <summary>
		/// Method is invoked when node was removed
		/// </summary>
		public virtual void Remove()
		{
			Remove(true);
		}

		public virtual void Remove(bool refreshImagesCount)
		{
			var args = new NodeRemovedArgs(this, refreshImagesCount);
			// The base only raises NodeRemoved; nothing is detached from the tree here.
			NodeRemoved?.Invoke(args);
		}

		/// <summary>
		/// Method is invoked when images of node was changed
		/// </summary>
		public void UpdateImagesCount()
		{
			// Bubbles to the root, so a node two levels below the root raises ImagesCountUpdated
			// three times per call, once on each level.
			ImagesCountUpdated?.Invoke();
            Parent?.UpdateImagesCount();
		}

		/// <summary>
		/// Init runs inside this base constructor, before any derived constructor body. The
		/// ImagesRemoved subscription therefore exists while derived fields are still unassigned,
		/// so an override of OnImagesRemoved must not assume they are set.
		/// </summary>
		protected CatalogNodeModel(CatalogNodeModel parent, INodeManager nodeManager)
		{
			Parent = parent;
			NodeManager = nodeManager;
            _images = new CatalogNodeImages();
            _children = new ConcurrentList<CatalogNodeModel>();

			Init();
		}

        /// <summary>
        /// Method calculates overall count of node images including child nodes
        /// </summary>
        /// <returns>Overall count of node images</returns>
        public virtual int GetImagesCount()
        {
            // Recursive through each child's GetImagesCount, and each child applies its own
            // ShowChildImages. Example: 3 own images and children holding 2 and 4 give 9, or 3
            // when ShowChildImages is false.
            int imagesCount = Images.Count;
            if (ShowChildImages)
            {
                imagesCount += GetChildImagesCount(_children);
            }

            return imagesCount;
        }

        /// <summary>
        /// Checks if node contains image by identifier equality
        /// </summary>
        /// <param name="imageModel">Image to check it's presence</param>
        /// <returns>True in case image is found in images of node, otherwise false</returns>
        public bool ContainsImage(IDAMImageModel imageModel)
        {
            // Looks only at this node's own images, not children; null gives false.
            return imageModel != null && _images.Contains(imageModel);
        }

        /// <summary>
		/// Method recreates images from DB objects as lazy collection. Needed for initial images DB load
		/// </summary>
		/// <param name="images">DB images</param>
		public virtual Task SetImagesFromDBAsync(IEnumerable<IDAMImageModel> images)
        {
            if (images != null)
            {
                ClearImages();
                TryAddImagesRange(images);

                // Needed even though TryAddImagesRange updates the count: when the new set is
                // empty nothing is added, and the cleared state would otherwise go unreported. A
                // null argument leaves the current images untouched.
                UpdateImagesCount();
            }

            return Task.CompletedTask;
        }

        protected virtual void ClearImages()
        {
            _images.Clear();
        }

        /// <summary>
        /// Method used to add an image. Implements common logic for adding image to any node type.
        /// </summary>
        /// <param name="image">Image to add</param>
        public void AddChildImageModels(IDAMImageModel image)
        {
            AddChildImageModels(image.ToSingleItemList());
        }

        /// <summary>
        /// Method used to add an image. Implements common logic for adding image to any node type.
        /// </summary>
        /// <param name="images">Images to add</param>
        /// <param name="updateGallery">Indicates whether gallery have to be updated</param>
        public IReadOnlyCollection<IDAMImageModel> AddChildImageModels(IEnumerable<IDAMImageModel> images, bool updateGallery = true)
        {
            var addedImages = TryAddImagesRange(images);
            RaiseImageAdded(addedImages, updateGallery, false);
            return addedImages;
        }

        /// <summary>
        /// Combines all filters can be applied to node's images
        /// </summary>
        public List<IDAMImageModel> GetFilteredNodeImages()
        {
            return ImagesFilter.FilterImages(GetAllVisibleNodeImages());
        }

        /// <summary>
        /// Checks whether node or its child nodes contain any images
        /// </summary>
        /// <returns></returns>
        public virtual bool HasImages()
        {
            // Stops at the first child subtree that has images.
            var hasImages = Images.HasItems();
            if (!hasImages && ShowChildImages)
            {
                foreach (var child in Children)
                {
                    if (child.HasImages())
                    {
                        hasImages = true;
                        break;
                    }
                }
            }

            return hasImages;
        }

        /// <summary>
        /// Compares node's filtered images with empty sequence
        /// </summary>
        /// <returns></returns>
        public virtual bool HasVisibleImages()
        {
			// Each child is tested against its own ImagesFilter, which may differ from this node's
			// filter used by GetFilteredNodeImages.
			var hasImages = ImagesFilter.AnyFilteredImages(Images);

            if (!hasImages && ShowChildImages)
            {
                foreach (var child in Children)
                {
                    if (child.HasVisibleImages())
                    {
						hasImages = true;
                        break;
                    }
                }
            }

			return hasImages;
        }

        public void InvokeChildrenAdded(IReadOnlyCollection<CatalogNodeModel> newSubFolders)
        {
            ChildrenAdded?.Invoke(newSubFolders);
        }

        /// <summary>
        /// Method removes images from the node and its child nodes and raises ImagesRemoved event
        /// </summary>
        public void RemoveImagesFromNode(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            RemoveImages(imageModels, true, true);
        }

        /// <summary>
        /// Method raises NodeSelected event
        /// </summary>
        public void Select()
        {
            NodeSelected?.Invoke();
        }

        public void NavigateAllPhotosCollection()
        {
            NodeManager.NodeNavigator.SetAllPhotosAsCurrentNode();
        }

        public virtual string GetFullName()
        {
            var current = this;
            var path = Name;

            // Walks up to the node just below the root folder, so the root folder's name is never
            // included. For root > A > B > C, C returns "A\B\C"; a node without a parent returns
            // its own Name.
            while (current?.Parent != null && !current.IsParentRoot)
            {
                current = current.Parent;
                path = current.Name + "\\" + path;
            }
            return path;
        }

        #region References

        #region GalleryView notifications

        /// <summary>
        /// Method notifies GalleryView about images of node were changed
        /// </summary>
        /// <param name="imageModels">Changed images for gallery</param>
        /// <param name="updateMode">Replace images or add them</param>
        public void RaiseGalleryImagesUpdated(IEnumerable<IDAMImageModel> imageModels, ImagesUpdateModeEnum updateMode = ImagesUpdateModeEnum.Add)
        {
                        // Walks up the parent chain until it reaches the current node; if no
                        // ancestor is current, nothing is published. The images are filtered by
                        // the current node's filter, not by the filter of the node that raised
                        // them.
                        if (NodeManager.CurrentNode == this)
            {
                var filteredImages = ImagesFilter.FilterImages(imageModels);
                var arg = new ImagesUpdatedArgs(filteredImages, updateMode);
                RaiseGalleryImagesUpdated(arg);
            }
            else
            {
                Parent?.RaiseGalleryImagesUpdated(imageModels, updateMode);
            }
        }

		/// <summary>
		/// Method notifies GalleryView about images of node were removed
		/// </summary>
		/// <param name="images">Changed image for gallery</param>
        public void RaiseGalleryImagesRemoved(IReadOnlyCollection<IDAMImageModel> images)
		{
            // Empty input stops here, before walking the parents.
            if (images.HasItems())
            {
	            if (NodeManager.CurrentNode == this)
	            {
	                // The list is copied so later changes to the caller's collection do not reach
	                // subscribers.
	                EventContainer.EventInstance.EventAggregator.GetEvent<DAMEvents.GalleryImagesRemoved>().Publish(new ReadOnlyCollection<IDAMImageModel>(images.ToList()));
	            }
	            else
	            {
	                Parent?.RaiseGalleryImagesRemoved(images);
	            }
            }
        }

        #endregion

        public void RaiseImagesRemoved(IReadOnlyCollection<IDAMImageModel> imageModels, bool updateImagesCount = true)
        {
            if (imageModels != null && imageModels.Any())
            {
                RaiseGalleryImagesRemoved(imageModels);
                ImagesRemoved?.Invoke(imageModels);

                if (updateImagesCount)
                {
                    UpdateImagesCount();
                }
            }
        }

        /// <summary>
        /// The count is updated once here, which is why RaiseImageAdded is told not to. Removed
        /// images reach only the gallery, and only when needToUpdateGallery is set; ImagesRemoved
        /// is not raised from here.
        /// </summary>
        protected void RaiseImagesChanged(IReadOnlyCollection<IDAMImageModel> addedImages, IReadOnlyCollection<IDAMImageModel> removedImages, bool needToUpdateGallery)
        {
            if (addedImages.HasItems() || removedImages.HasItems())
            {
                RaiseImageAdded(addedImages, needToUpdateGallery, false);

                if (needToUpdateGallery)
                {
                    RaiseGalleryImagesRemoved(removedImages);
                }

                UpdateImagesCount();
            }
        }

		protected virtual IReadOnlyCollection<IDAMImageModel> TryAddImagesRange(IEnumerable<IDAMImageModel> images)
		{
			// ToList runs the Where once, so TryAddImage is called exactly once per item; a
			// deferred query would add images again on every enumeration. Duplicates inside the
			// input are rejected by ContainsImage, and a null input yields null.
			var addedImages = images?.Where(x => TryAddImage(x)).ToList();
			if (addedImages.HasItems())
			{
				UpdateImagesCount();
			}

			return addedImages;
		}

		protected virtual void RaiseImageAdded(IReadOnlyCollection<IDAMImageModel> addedImages, bool updateGallery = true, bool updateImagesCount = true)
        {
            if (addedImages.HasItems())
            {
                if (updateGallery)
                {
                    RaiseGalleryImagesUpdated(addedImages, ImagesUpdateModeEnum.Add);
                }

                ImagesAdded?.Invoke(addedImages);

                if (updateImagesCount)
                {
                    UpdateImagesCount();
                }
            }
        }

        #endregion

        #region Raise events

        /// <summary>
        /// Method raises ParentChanged event
        /// </summary>
        /// <param name="parentNodeModel"></param>
        protected void RaiseParentChanged(CatalogNodeModel parentNodeModel)
        {
            ParentChanged?.Invoke(parentNodeModel);
        }

        /// <summary>
        /// Method raises VisibilityChanged event
        /// </summary>
        /// <param name="isVisible"></param>
        protected void RaiseVisibilityChanged(bool isVisible)
        {
            VisibilityChanged?.Invoke(isVisible);
        }

        #endregion

        #region Protected methods
	    /// <summary>
	    /// Own images are checked first, and children are searched only when this node lacks the
	    /// image. The child search stops at the first removal, so an image held by two children is
	    /// removed from just one of them per call.
	    /// </summary>
	    protected bool TryRemoveImage(IDAMImageModel imageModel, bool fromAllChildNodes = true, bool updateImagesCount = true)
	    {
	        bool removed = false;
	        if (CanRemoveImage(imageModel))
	        {
	            if (_images.Contains(imageModel))
	            {
	                removed = RemoveImage(imageModel);

	                if (updateImagesCount)
	                {
	                    UpdateImagesCount();
	                }
	            }
	            else
	            {
	                if (fromAllChildNodes)
	                {
	                    // Iterate over a copy so the loop is not disturbed if the child list
	                    // changes meanwhile.
	                    var children = Children.ToList();
	                    foreach (var child in children)
	                    {
	                        removed = child.TryRemoveImage(imageModel, true, updateImagesCount);

	                        if (removed)
	                        {
	                            break;
	                        }
	                    }
	                }
	            }
	        }


	        return removed;
	    }

        protected virtual bool CanRemoveImage(IDAMImageModel imageModel)
        {
            return imageModel != null;
        }

	    protected virtual bool RemoveImage(IDAMImageModel imageModel)
	    {
	        var removed = _images.Remove(imageModel);

	        // Fires only when this removal empties the set; ClearImages never raises it.
	        if (removed && _images.Count == 0)
            {
                AllImagesRemoved?.Invoke(this);
            }

	        return removed;
	    }

        /// <summary>
        /// Counts are not updated per image. With raiseImagesRemoved false, no event is raised and
        /// no count is updated, so the caller must call UpdateImagesCount itself. An empty result
        /// raises nothing.
        /// </summary>
        protected void RemoveImages(IReadOnlyCollection<IDAMImageModel> imageModels, bool removeImagesFromChildNodes, bool raiseImagesRemoved)
        {
            var removed = new List<IDAMImageModel>();
            foreach (var image in imageModels)
            {
                if (TryRemoveImage(image, removeImagesFromChildNodes, false))
                {
                    removed.Add(image);
                }
            }

            if (raiseImagesRemoved)
            {
                RaiseImagesRemoved(removed, true);
            }
        }

	    /// <summary>
	    /// Rejects images already present. The count is updated only when asked, so batch callers
	    /// update once at the end.
	    /// </summary>
	    protected bool TryAddImage(IDAMImageModel imageModel, bool updateImagesCount = false)
	    {
	        bool added = false;
	        if (CanAddImage(imageModel) && !ContainsImage(imageModel))
	        {
	            AddImage(imageModel);
	            added = true;

	            if (updateImagesCount)
	            {
	                UpdateImagesCount();
	            }
		
	        }

	        return added;
	    }

	    protected virtual bool CanAddImage(IDAMImageModel imageModel)
        {
            // Lost images are never added by this check.
            return imageModel != null && !imageModel.IsLost;
        }

        /// <summary>
        /// Needed for subclasses to override
        /// </summary>
        protected virtual void AddImage(IDAMImageModel imageModel)
        {
            _images.Add(imageModel);
        }

        #endregion

        /// <summary>
        /// Indicates whether images can be dropped onto the node
        /// </summary>
        /// <returns></returns>
        public virtual bool GetIsDropAllowed()
        {
            return false;
        }

        /// <summary>
        /// Method initialize rename operation notifications
        /// </summary>
        public async Task RenameAsync(string newName)
        {
            // ConfigureAwait(false) lets RaiseNodeRenamed and its handlers run on a thread-pool
            // thread, so subscribers touching UI must marshal. The rename events fire whatever
            // bool CreateRenameTask returns.
            NodeRenameOperationStarted?.Invoke(newName);

            await CreateRenameTask(newName).ConfigureAwait(false);

            RaiseNodeRenamed();
        }

        public void StartEditName()
        {
            NodeRenameStarted?.Invoke();
        }

        #region Abstract methods
        /// <summary>
        /// Removes node from application cache
        /// </summary>
        public abstract void RemoveFromCache();

        /// <summary>
        /// Binds images to node
        /// </summary>
        /// <param name="images">Images to bind</param>
        public abstract Task BindImagesToNodeAsync(List<IDAMImageModel> images);

        /// <summary>
        /// Removes images from the node
        /// </summary>
        /// <param name="images">Images to be unbound</param>
        public abstract void UnbindImagesFromNode(List<IDAMImageModel> images);
        #endregion

        public abstract NodeTypeEnum NodeType { get; }
        
        /// <summary>
        /// Creates child node for this node
        /// </summary>
        public abstract void CreateChildNode();

        /// <summary>
        /// Adds appropriate item to favorites
        /// </summary>
        /// <param name="alias">Node's shortcut alias</param>
        public abstract void AddToShortcuts(DBFavoriteAliasWrapper alias);

        /// <summary>
        /// Removes appropriate item from favorites
        /// </summary>
        public abstract void RemoveFromShortcuts();

        protected abstract Task<bool> CreateRenameTask(string newName);

        /// <summary>
        /// Decides whether counts, visibility checks and visible image lists include child nodes.
        /// </summary>
        protected abstract bool ShowChildImages { get; }

        private void Init()
	    {
            // Prism's default Subscribe keeps a weak reference and calls the handler on the
            // publishing thread.
            DamCommandMediator = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
			EventContainer.EventInstance.EventAggregator.GetEvent<DAMEvents.ImagesRemoved>().Subscribe(OnImagesRemoved);
        }

		private int GetChildImagesCount(IList<CatalogNodeModel> children)
		{
			return children.Sum(x => x.GetImagesCount());
		}

        /// <summary>
        /// Method used to remove node child by reference
        /// </summary>
        /// <param name="catalogNodeModel">Child node needs to be deleted</param>
        public bool RemoveChild(CatalogNodeModel catalogNodeModel)
        {
            // ChildRemoved fires only when the node was actually a child.
            var removed = _children.Remove(catalogNodeModel);
            
            if (removed)
            {
                ChildRemoved?.Invoke(catalogNodeModel);
            }

            return removed;
        }

		public void AddChild(CatalogNodeModel model)
		{
			// Does not check for duplicates, set Parent or raise ChildrenAdded.
			_children.Add(model);
		}

		/// <summary>
		/// Default node do nothing with visibility change. Own implementation should be override in overriden class
		/// </summary>
		/// <param name="isVisible">Do show node in File Tree</param>
		public virtual void ChangeVisibility(bool isVisible)
		{

		}

		/// <summary>
		/// Method removes image from node
		/// </summary>
		/// <param name="imagesRemovedArgs">Data model</param>
		protected virtual void OnImagesRemoved(ImagesRemovedArgs imagesRemovedArgs)
		{
			// Every node subscribes to this global event itself, so child nodes are not searched
			// here; each node removes only its own copies.
			RemoveImages(imagesRemovedArgs.ImageModels, false, imagesRemovedArgs.RaiseImagesRemoved);
		}

        public void SetSortSettings(SortSettingsDataModel sortSettings)
        {
            ImagesFilter.SetSortSettings(sortSettings);
            
            // Replaces the gallery content with all visible images. The filter is applied when
            // publishing, and only if this node or an ancestor is current.
            RaiseGalleryImagesUpdated(GetAllVisibleNodeImages(), ImagesUpdateModeEnum.Replace);
        }

        public void SetRawJpgFilterSettings(RawJpgPairDisplayOptions rawJpgPairDisplayOption)
        {
            ImagesFilter.SetRawJpgFilterSettings(rawJpgPairDisplayOption);
            
            RaiseGalleryImagesUpdated(GetAllVisibleNodeImages(), ImagesUpdateModeEnum.Replace);
        }

        public void SetFilterSettings(FilterTypeEnum attributesFilter)
        {
            ImagesFilter.SetFilterSettings(attributesFilter);

            RaiseGalleryImagesUpdated(GetAllVisibleNodeImages(), ImagesUpdateModeEnum.Replace);
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual IEnumerable<IDAMImageModel> GetAllVisibleNodeImages()
        {
            // A copy, so callers never receive the live image set.
            var images = new List<IDAMImageModel>(Images);

            if (ShowChildImages)
            {
                foreach (var node in Children)
                {
                    images.AddRange(node.GetAllVisibleNodeImages());
                }
            }
            
            return images;
        }

        private void RaiseGalleryImagesUpdated(ImagesUpdatedArgs imagesUpdatedArgs)
		{
            EventContainer.EventInstance.EventAggregator.GetEvent<DAMEvents.GalleryImagesAdded>().Publish(imagesUpdatedArgs);
		}
	}
}
