/*
 * Represents a catalog folder node tied to a database folder record and a path model. It keeps the
 * folder's image set, its trashed and lost images and its raw/JPG pairing in step as images are
 * added, removed, trashed or marked lost. Trash and lost-state notifications are filtered by this
 * folder's path id. Parent rename, reparent and removal events recompute the path or drop the
 * node. A nested poller watches the directory on disk and, once its contents stop changing,
 * triggers an import of new data and a recursive check for missing data. The async rename and move
 * run a file system command first and update the database and tree only when the command returns a
 * new path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using DBCoreWinWrapper;
using Common.Core.Enums;
using Common.Core.Helpers;
using Common.Core.Logics;
using Common.Files.Helpers;
using Common.Infrastructure.Common.Collections.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Loggers;
using Common.Settings;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Dialogs;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.FileSystem;
using Sydalin.DAM.Core.FileSystem.Commands;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Settings;
using Timer = System.Timers.Timer;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class FolderNodeModel : CatalogNodeModel, IDoubleKey<long, long>, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Each folder owns its own pair processor. Images added here are offered to it; on removal
        /// they are either unpaired or forgotten, depending on whether this processor holds them.
        /// </summary>
        private readonly IRawJpgPairProcessor _pairProcessor = new RawJpgPairProcessor();
        private readonly IFileSystemManager _fileSystemManager;
        private readonly IDBManager _dbManager;
        private readonly IImagesManager _imagesManager;
        private readonly FolderContentUpdater _contentUpdater;
        private readonly IEventMediatorContainer _mediatorContainer;
        /// <summary>
        /// Makes repeated Dispose calls, including the one from the finalizer, return early.
        /// </summary>
        private volatile bool _disposed;

        /// <summary>
        /// Captured at construction. It is null when no WPF Application exists, and then AddChild
        /// raises no FolderAdded.
        /// </summary>
        private readonly Dispatcher _uiDispatcher;
        /// <summary>
        /// Trashed images are kept apart from Images because CanAddImage rejects them. They are
        /// still included in validation, removal and GetAllTrashedImages.
        /// </summary>
        private readonly HashSet<IDAMImageModel> _trashedImages;
        /// <summary>
        /// Lost images are kept so that validation sees them. An entry is dropped when a
        /// LostUpdated notification reports the image as no longer lost.
        /// </summary>
        private readonly HashSet<IDAMImageModel> _lostImages;
        private IEventSubscription _lostUpdateSubscription;

        #endregion

        #region Events

        /// <summary>
        /// Raised on every current-node change with the result of GetIsDropAllowed.
        /// </summary>
        public event Action<bool> AllowDropChanged;
        /// <summary>
        /// Raised on the UI dispatcher from AddChild, only for folder children and only when
        /// raiseEvent is true.
        /// </summary>
        public event Action<FolderNodeModel> FolderAdded;

        #endregion

        #region Properties

        /// <summary>
        /// Makes GetAllVisibleNodeImages always recurse into the children.
        /// </summary>
        protected override bool ShowChildImages => true;

        public FolderPathModel FolderPathModel { get; }

        internal DBRefFolderWrapper DBFolder { get; }

        /// <summary>
        /// Composite key of the database folder id and the path id. Either part is -1 when DBFolder
        /// or the path model is null.
        /// </summary>
        public (long, long) Key => (Id, PathId);

        public override long Id => DBFolder?.Id ?? -1;

        public override NodeTypeEnum NodeType => NodeTypeEnum.FolderNode;

        public override string Name
        {
            get
            {
                var name = string.Empty;
                if (!string.IsNullOrEmpty(Path))
                {
                    // A drive root such as "D:\" has its backslashes and colons trimmed, giving
                    // "D". Any other path gives its last segment, so "C:\Photos\Trips" gives
                    // "Trips".
                    name = FileSystemHelper.IsPathRoot(Path) ? Path.Trim('\\', ':') : System.IO.Path.GetFileName(Path);
                }
                return name;
            }
        }

        public string Path => FolderPathModel?.FullPath;
        public long PathId => FolderPathModel?.Id ?? -1;

        /// <summary>
        /// Computed once from the initial path; renames and moves do not change it.
        /// </summary>
        protected string FileSystemId { get; set; }

        /// <summary>
        /// Set to Move for the duration of MoveTo, so a Remove call made meanwhile returns without
        /// doing anything. Remove itself sets it to Delete.
        /// </summary>
        public FileSystemOperationEnum CurrentFileSystemOperation { get; set; }

        #endregion

        internal FolderNodeModel(DBRefFolderWrapper folderWrapper, FolderNodeModel parent, INodeManager nodeManager,
            IFileSystemManager fileSystemManager, IDBManager dbManager, FolderPathModel folderPathModel,
            IImagesManager imagesManager, IEventMediatorContainer mediatorContainer)
            : base(parent, nodeManager)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));
            _fileSystemManager = fileSystemManager.OrThrowIfNull(nameof(fileSystemManager));
            DBFolder = folderWrapper.OrThrowIfNull(nameof(folderWrapper));
            _uiDispatcher = Application.Current?.Dispatcher;

            _trashedImages = new HashSet<IDAMImageModel>();
            _lostImages = new HashSet<IDAMImageModel>();

            Parent = parent;
            NodeManager.NodeNavigator.CurrentNodeChanged += OnCurrentNodeChanged;

            FolderPathModel = folderPathModel;
            // Relies on FolderPathModel being assigned on the line above; before that, Path would
            // be null.
            FileSystemId = CommonHelper.GetDirectoryIdentifier(Path);

            SubscribeParentEvents(parent);

            // The updater starts with the current path and learns of later renames through
            // RaiseNodeRenamed. Its timer does not run until StartUpdateContent is called.
            _contentUpdater = new FolderContentUpdater(Path, NodeManager);
            _contentUpdater.ContentUpdated += FolderContentUpdated;
            EventContainer.EventInstance.EventAggregator.GetEvent<DAMEvents.ImagesTrashedChanged>()
                .Subscribe(OnImagesTrashed);

            _mediatorContainer = mediatorContainer;
            var imageEvents = _mediatorContainer.GetEvents<ImageModelEventsGroup>();
            _lostUpdateSubscription = imageEvents.LostUpdated.Subscribe(OnImagesIsLostChanged);
        }

        /// <summary>
        /// Looks up the path model by the wrapper's PathId, then delegates to the main constructor.
        /// </summary>
        internal FolderNodeModel(DBRefFolderWrapper folderWrapper, FolderNodeModel parent, INodeManager nodeManager,
            IFileSystemManager fileSystemManager, IDBManager dbManager, IPathManager pathManager,
            IImagesManager imagesManager, IEventMediatorContainer mediatorContainer)
            : this(folderWrapper, parent, nodeManager, fileSystemManager, dbManager,
                pathManager.GetPathModelById(folderWrapper.PathId), imagesManager, mediatorContainer)
        {
        }

        #region Public Methods

        public override void AddToShortcuts(DBFavoriteAliasWrapper alias)
        {
            NodeManager.FavoriteShortcutsManager.AddToFavorites(this, alias);
        }

        public override void RemoveFromShortcuts()
        {
            NodeManager.FavoriteShortcutsManager.RemoveFromFavorites(this);
        }

        #endregion

        /// <summary>
        /// Runs on the thread pool. The database is updated only when the directory rename command
        /// returns a non-empty new path, and the task's result is then RenamePathInDb's result. The
        /// command is disposed in both cases.
        /// </summary>
        protected override Task<bool> CreateRenameTask(string newName)
        {
            return Task.Run(() =>
            {
                var result = false;
                using (var command = _fileSystemManager.CreateRenameDirectoryCommand(Path, newName))
                {
                    var newPath = command.Execute();
                    if (!string.IsNullOrEmpty(newPath))
                    {
                        result = RenamePathInDb(newPath);
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Combines this folder's trashed set with that of every descendant folder; children that
        /// are not folders are skipped.
        /// </summary>
        public IEnumerable<IDAMImageModel> GetAllTrashedImages()
        {
            var result = GetTrashedImages();
            foreach (var folderNode in Children.OfType<FolderNodeModel>())
            {
                result.AddRange(folderNode.GetAllTrashedImages());
            }

            return result;
        }

        /// <summary>
        /// Returns a copy, so callers can change the list without touching the internal set.
        /// </summary>
        public List<IDAMImageModel> GetTrashedImages() => new List<IDAMImageModel>(_trashedImages);

        /// <summary>
        /// Keeps only the own images whose PathId equals this folder's path id, then appends every
        /// child's visible images, so the result covers the whole subtree.
        /// </summary>
        public override IEnumerable<IDAMImageModel> GetAllVisibleNodeImages()
        {
            var result = new List<IDAMImageModel>(Images.Where(x => x.PathId == PathId));
            if (ShowChildImages)
            {
                foreach (var child in Children)
                {
                    result.AddRange(child.GetAllVisibleNodeImages());
                }
            }

            return result;
        }

        /// <summary>
        /// Union drops images that appear in both the visible list and the trashed list.
        /// </summary>
        internal IEnumerable<IDAMImageModel> GetAllNodeImagesWithTrashed()
        {
            var trashedImages = GetAllTrashedImages();
            return GetAllVisibleNodeImages().Union(trashedImages);
        }

        /// <summary>
        /// Returns false without doing anything when the path is unchanged. The path model is
        /// updated only after NodeManager.RenameFolder succeeds, so a failed rename leaves Path as
        /// it was.
        /// </summary>
        public bool RenamePathInDb(string newPath)
        {
            var result = false;
            if (FolderPathModel.FullPath != newPath)
            {
                result = NodeManager.RenameFolder(this, newPath);

                if (result)
                {
                    UpdateFolderPath(newPath);
                }
            }

            return result;
        }

        /// <summary>
        /// Recursively removes this folder and then each child from the node manager's cache.
        /// </summary>
        public override void RemoveFromCache()
        {
            NodeManager.RemoveFolderFromCache(this);
            foreach (var child in Children)
            {
                child.RemoveFromCache();
            }
        }

        /// <summary>
        /// Returns at once while a move is in progress. Otherwise it runs the base removal,
        /// detaches from the parent and clears Parent.
        /// </summary>
        public override void Remove(bool refreshImagesCount)
        {
            if(CurrentFileSystemOperation == FileSystemOperationEnum.Move)
            {
                return;
            }

            CurrentFileSystemOperation = FileSystemOperationEnum.Delete;
            base.Remove(refreshImagesCount);
            Parent?.RemoveChild(this);
            Parent = null;
            SetMarkedToDelete(DBFolder);
        }

        /// <summary>
        /// Opened images are skipped. Visible and trashed images of the whole subtree are handed to
        /// the images manager.
        /// </summary>
        public void RemoveAllImagesFromChildNodes(bool removeFromCache)
        {
            var allImages = GetAllNodeImagesWithTrashed().Where(x => !x.IsOpened).ToList();
            _imagesManager.RemoveImages(allImages, true, removeFromCache);
        }

        public void RemoveFromCatalog()
        {
            NodeManager.RemoveFolderFromCatalogWithDialog(this);
        }

        private void SetMarkedToDelete(DBRefFolderWrapper folder)
        {
        }

        public override void CreateChildNode()
        {
            DamCommandMediator.NodeCommands.AddRefFolder.Execute(this);
        }

        public void CreateSubfolder()
        {
            DamCommandMediator.NodeCommands.CreateSubFolder.Execute(this);
        }

        /// <summary>
        /// A folder holds the images whose files lie in it; they leave it only by a move or a
        /// removal.
        /// </summary>
        public override void UnbindImagesFromNode(List<IDAMImageModel> images)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Trashed images never enter Images; TryAddImagesRange and OnImagesTrashed track them in
        /// _trashedImages instead.
        /// </summary>
        protected override bool CanAddImage(IDAMImageModel imageModel)
        {
            return base.CanAddImage(imageModel) && !imageModel.IsTrashed;
        }

        /// <summary>
        /// The source is the current node. Nothing happens when there is no current node, when
        /// images is null or when dropping onto itself, and images already here are filtered out.
        /// From a folder, images are moved out of the selected ref folder without awaiting; from
        /// any other node type they are copied and the copy is awaited.
        /// </summary>
        public override async Task BindImagesToNodeAsync(List<IDAMImageModel> images)
        {
            var parentNode = NodeManager.CurrentNode;

            if (parentNode == null || images == null || parentNode == this)
            {
                return;
            }

            var newImages = images.Where(img => !Images.Contains(img)).ToList();

#pragma warning disable 4014

            if (parentNode.NodeType == NodeTypeEnum.FolderNode)
            {
                var selectedRefFolder = NodeManager.GetSelectedRefFolder();
                if (selectedRefFolder != null)
                {
                    NodeManager.MoveImages(newImages, selectedRefFolder, this);
                }
            }
            else
            {
                await NodeManager.CopyImagesAsync(newImages, this).ConfigureAwait(false);
            }
#pragma warning restore 4014
        }

        /// <summary>
        /// The base adds the child synchronously. The FolderAdded notification, selection and
        /// rename start are queued on the UI dispatcher, so they run later on the UI thread.
        /// </summary>
        public void AddChild(CatalogNodeModel nodeModel, bool raiseEvent = true, bool selectOnAdd = false,
            bool renameOnAdd = false)
        {
            base.AddChild(nodeModel);

            if (raiseEvent)
            {
                _uiDispatcher?.BeginInvoke(new Action(() =>
                {
                    if (nodeModel is FolderNodeModel folder)
                    {
                        FolderAdded?.Invoke(folder);
                        if (selectOnAdd)
                        {
                            folder.Select();
                        }

                        if (renameOnAdd)
                        {
                            folder.StartEditName();
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// The database change comes first; if it fails, false is returned and the tree is
        /// untouched. If newParent is already the parent, true is returned with no tree change.
        /// Otherwise the old parent's events are dropped before detaching and the new parent's are
        /// added after attaching, and both parents recount their images.
        /// </summary>
        public bool ChangeParent(FolderNodeModel newParent, bool raiseEvent = true)
        {
            var result = false;
            if (_dbManager.ChangeParentFolder(DBFolder, newParent.DBFolder))
            {
                if (newParent != Parent)
                {
                    UnsubscribeParentEvents(Parent);
                    Parent?.RemoveChild(this);
                    Parent?.UpdateImagesCount();
                    Parent = newParent;
                    newParent.AddChild(this, raiseEvent, false, false);
                    SubscribeParentEvents(newParent);
                    newParent.UpdateImagesCount();
                    RefreshAccessibility();
                    
                    if(raiseEvent)
                    {
                        RaiseParentChanged(newParent);
                    }

                    NodeManager.RaiseNodesChanged();
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Starts the one-shot poll. StopUpdateContent also closes the timer.
        /// </summary>
        internal void StartUpdateContent()
        {
            _contentUpdater.StartUpdateTimer();
        }

        internal void StopUpdateContent()
        {
            _contentUpdater?.StopUpdateTimer();
        }

        /// <summary>
        /// Runs on the timer's thread once the contents are stable. It refreshes accessibility,
        /// imports validated new data, then checks for missing data. CancellationToken.None means
        /// none of these steps can be cancelled.
        /// </summary>
        private void FolderContentUpdated()
        {
            RefreshAccessibility();
            var nonAddedData = NodeManager.GetValidatedNonAddedData(this, CancellationToken.None);
            NodeManager.ImportManager.AddValidatedDataToFolder(this, nonAddedData, CancellationToken.None);
            ValidateAllNonExistingData(CancellationToken.None);
        }

        /// <summary>
        /// Before the base adds them, each non-null image is sorted into the trashed or lost set
        /// and offered to the pair processor. An image that is both trashed and lost goes only into
        /// the trashed set.
        /// </summary>
        protected override IReadOnlyCollection<IDAMImageModel> TryAddImagesRange(IEnumerable<IDAMImageModel> images)
        {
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

                    AddImageToPairProcessor(image);
                }
            }

            return base.TryAddImagesRange(images);
        }

        /// <summary>
        /// Only images whose PathId equals this folder's database path id are handled. Those no
        /// longer lost leave the lost set, and any that pass CanAddImage and are not yet present
        /// are added.
        /// </summary>
        private void OnImagesIsLostChanged(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            foreach (var model in imageModels)
            {
                if (model.PathId == DBFolder.PathId)
                {
                    if (!model.IsLost)
                    {
                        _lostImages.Remove(model);
                    }

                    if (CanAddImage(model) && !ContainsImage(model))
                    {
                        AddImage(model);
                    }
                }
            }
        }

        protected override void AddImage(IDAMImageModel imageModel)
        {
            base.AddImage(imageModel);

            AddImageToPairProcessor(imageModel);
        }

        private void AddImageToPairProcessor(IDAMImageModel imageModel)
        {
            _pairProcessor.TryPair(imageModel);
        }

        /// <summary>
        /// Acts only after the base removal succeeds. Images paired by this folder's processor are
        /// unpaired; for all others the processor only forgets them.
        /// </summary>
        protected override bool RemoveImage(IDAMImageModel imageModel)
        {
            var result = base.RemoveImage(imageModel);
            if (result)
            {
                if (imageModel.RawJpgPairProcessor == _pairProcessor)
                {
                    _pairProcessor.TryUnpair(imageModel);
                }
                else
                {
                    _pairProcessor.Forget(imageModel);
                }
            }

            return result;
        }

        protected override void ClearImages()
        {
            base.ClearImages();
            _pairProcessor.Clear();
        }

        /// <summary>
        /// Filters by the path model's database id and returns early when it or the image list is
        /// null. Newly trashed images move from Images into the trash set; restored ones leave the
        /// trash set and are re-added if allowed. One ImagesChanged event is raised with both
        /// lists, even when they are empty.
        /// </summary>
        private void OnImagesTrashed(ImagesTrashedArgs args)
        {
            var images = args.ImageModels;
            var folderPathId = FolderPathModel?.DBPath?.Id;
            if (images == null || folderPathId == null)
            {
                return;
            }

            var pathId = folderPathId.Value;

            var addedImages = new List<IDAMImageModel>();
            var removedImages = new List<IDAMImageModel>();
            foreach (var image in images)
            {
                if (image.PathId == pathId)
                {
                    if (image.IsTrashed)
                    {
                        _trashedImages.Add(image);
                        removedImages.Add(image);
                        TryRemoveImage(image, true, false);
                    }
                    else
                    {
                        _trashedImages.Remove(image);
                        if (CanAddImage(image) && !ContainsImage(image))
                        {
                            AddImage(image);
                            addedImages.Add(image);
                        }
                    }
                }
            }
            RaiseImagesChanged(addedImages, removedImages, args.NeedToUpdateGallery);
        }

        /// <summary>
        /// The destination is the target path plus this folder's name: moving "C:\A\B" into "D:\C"
        /// gives "D:\C\B". The directory is moved on disk first. MoveTo then updates the database
        /// and tree without raising events, and only when the command returns a non-empty path.
        /// Targets that are not folders give false.
        /// </summary>
        public async Task<bool> MoveToAsync(CatalogNodeModel model)
        {
            var result = false;
            if (model is FolderNodeModel folderModel)
            {
                var sourcePath = Path;
                var destinationPath = System.IO.Path.Combine(folderModel.Path, Name);
                using (var command = _fileSystemManager.CreateMoveDirectoryCommand(sourcePath, destinationPath, true))
                {
                    if (!string.IsNullOrEmpty(await command.ExecuteAsync()))
                    {
                        result = MoveTo(folderModel, false);
                    }
                }
                return result;
            }

            return false;
        }

        /// <summary>
        /// Renames in the database, then reparents only if that rename succeeded. The operation
        /// flag is reset to None whatever the result.
        /// </summary>
        public bool MoveTo(FolderNodeModel folderModel, bool raiseEvent = true)
        {
            CurrentFileSystemOperation = FileSystemOperationEnum.Move;
            var destination = System.IO.Path.Combine(folderModel.Path, Name);
            var result = NodeManager.RenameFolder(this, destination);
            if (result)
            {
                result = ChangeParent(folderModel, raiseEvent);
            }

            CurrentFileSystemOperation = FileSystemOperationEnum.None;
            return result;
        }

        public void ShowInExplorer()
        {
            CommonHelper.ShowInExplorer(Path);
        }

        /// <summary>
        /// Depends only on whether the navigator reports a selected folder, not on this node.
        /// </summary>
        public override bool GetIsDropAllowed()
        {
            return NodeManager.NodeNavigator.IsFolderSelected;
        }

        public void LocateFolder()
        {
            DamCommandMediator.NodeCommands.LocateFolder.Execute(this);
        }

        /// <summary>
        /// Refreshes this path's accessibility, then recursively that of every descendant folder.
        /// </summary>
        public void RefreshAccessibility()
        {
            FolderPathModel.RefreshDirectoryAccessibility();
            foreach (var child in Children.OfType<FolderNodeModel>())
            {
                child.RefreshAccessibility();
            }
        }

        /// <summary>
        /// After confirmation, the folder is removed from the catalog first, then its directory is
        /// sent to the recycle bin.
        /// </summary>
        public void DeleteFolder()
        {
            var dialog = new DeleteSubfolderDialog(Path);
            if (dialog.ConfirmDeleteFolder())
            {
                NodeManager.RemoveFolderFromCatalogImmediately(this);
                CommonHelper.MoveToRecycleBin(Path);
            }
        }

        /// <summary>
        /// Returns when cancelled, or when this folder is inaccessible, not the root and directly
        /// under the root. Any other inaccessible non-root folder is removed from the catalog.
        /// Otherwise this folder's own images are validated, then each child folder is handled in
        /// turn. An inaccessible child that is not directly under the root has its whole subtree
        /// validated, is scheduled for delayed catalog removal and is removed. Accessible children
        /// recurse.
        /// </summary>
        public void ValidateAllNonExistingData(CancellationToken token)
        {
            if (token.IsCancellationRequested || (!IsRootNode && IsParentRoot && !FolderPathModel.IsAccessible))
            {
                return;
            }

            if (!IsRootNode && !FolderPathModel.IsAccessible)
            {
                RemoveFromCatalog();
                return;
            }

            var allFolderImages = GetAllFolderImages(false);
            _imagesManager.ValidateImages(this, allFolderImages, token);
            if (token.IsCancellationRequested)
            {
                return;
            }

            // Iterates over a copy, because removing a child inside the loop changes Children.
            foreach (var child in Children.GetSafeCopy().OfType<FolderNodeModel>())
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                if (!child.FolderPathModel.IsAccessible && !child.IsParentRoot)
                {
                    var childImages = child.GetAllFolderImages(true);
                    _imagesManager.ValidateImages(child, childImages, token);
                    NodeManager.RemoveFolderFromCatalogWithDelay(child);
                    child.Remove(false);
                }
                else
                {
                    child.ValidateAllNonExistingData(token);
                }
            }
        }

        /// <summary>
        /// Union removes duplicates among Images, the trashed set and the lost set at this level.
        /// Child lists are appended with AddRange, so duplicates across levels remain.
        /// </summary>
        private IEnumerable<IDAMImageModel> GetAllFolderImages(bool includeSubfolders)
        {
            var imagesList = Images.Union(_trashedImages).Union(_lostImages).ToList();
            if (includeSubfolders)
            {
                foreach (var child in Children.GetSafeCopy().OfType<FolderNodeModel>())
                {
                    var childImages = child.GetAllFolderImages(includeSubfolders);
                    imagesList.AddRange(childImages);
                }
            }

            return imagesList;
        }

        /// <summary>
        /// Lets this folder's path follow its parent's rename, reparent and removal; ChangeParent
        /// swaps these subscriptions.
        /// </summary>
        private void SubscribeParentEvents(CatalogNodeModel parent)
        {
            if (parent != null)
            {
                parent.NodeRenamed += OnParentNodeRenamed;
                parent.ParentChanged += OnParentsParentChanged;
                parent.NodeRemoved += OnParentRemoved;
            }
        }

        private void UnsubscribeParentEvents(CatalogNodeModel parent)
        {
            if (parent != null)
            {
                parent.NodeRenamed -= OnParentNodeRenamed;
                parent.ParentChanged -= OnParentsParentChanged;
                parent.NodeRemoved -= OnParentRemoved;
            }
        }

        /// <summary>
        /// Removes this node and its descendants from the cache, then calls the base Remove
        /// directly. This skips the override's Move check and does not detach from the parent.
        /// </summary>
        private void OnParentRemoved(NodeRemovedArgs args)
        {
            RemoveFromCache();
            base.Remove(false);
        }

        /// <summary>
        /// Builds the path from the folder passed with the event plus this folder's name and saves
        /// it through RenamePathInDb. On success it raises NodeRenamed, so this folder's own
        /// children follow.
        /// </summary>
        private void OnParentsParentChanged(CatalogNodeModel parentNodeModel)
        {
            var parentPath = GetFolderModel(parentNodeModel)?.Path;
            if (!string.IsNullOrEmpty(parentPath))
            {
                var path = System.IO.Path.Combine(parentPath, Name);
                if (RenamePathInDb(path))
                {
                    RaiseNodeRenamed();
                }
            }
        }

        /// <summary>
        /// Recomputes the path from the parent's current Path: if the parent becomes "C:\New", a
        /// child named "Sub" becomes "C:\New\Sub". Only the path model is updated here. NodeRenamed
        /// then cascades the change to this folder's children.
        /// </summary>
        private void OnParentNodeRenamed(string name)
        {
            var parentPath = GetParent()?.Path;
            if (!string.IsNullOrEmpty(parentPath))
            {
                var path = System.IO.Path.Combine(parentPath, Name);
                if (Path != path)
                {
                    UpdateFolderPath(path);
                    RaiseNodeRenamed();
                }
            }
        }

        private void OnCurrentNodeChanged(CatalogNodeModel model)
        {
            var isDropAllowed = GetIsDropAllowed();
            AllowDropChanged?.Invoke(isDropAllowed);
        }

        private void UpdateFolderPath(string newPath)
        {
            FolderPathModel.UpdatePath(newPath);
        }

        internal FolderNodeModel GetParent()
        {
            return Parent as FolderNodeModel;
        }

        internal FolderNodeModel GetFolderModel(CatalogNodeModel catalogNodeModel)
        {
            return catalogNodeModel as FolderNodeModel;
        }

        /// <summary>
        /// Besides the base notification, it points the poller at the new path and refreshes
        /// accessibility for the subtree.
        /// </summary>
        public override void RaiseNodeRenamed()
        {
            base.RaiseNodeRenamed();
            _contentUpdater?.UpdateFolderPath(Path);
            RefreshAccessibility();
        }

        /// <summary>
        /// Releases only the lost-update subscription and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _lostUpdateSubscription?.Dispose();

            GC.SuppressFinalize(this);
            _disposed = true;
        }

        ~FolderNodeModel()
        {
           Dispose();
        }

        #region Helper Classes

        /// <summary>
        /// Polls until the directory stops changing. Each tick counts the filtered files and all
        /// subfolders recursively. If both counts match the previous tick, ContentUpdated fires and
        /// the timer is not restarted; otherwise the counts are stored and the timer restarts.
        /// Example with no subfolders: ticks seeing 10, 12 and 12 files store 10, then store 12,
        /// then fire on the third tick.
        /// </summary>
        private class FolderContentUpdater
        {
            /// <summary>
            /// Makes ticks read the path and the counters one at a time.
            /// </summary>
            private readonly object _syncRoot = new object();
            private readonly int _updateTimeoutMilliseconds;
            private readonly INodeManager _nodeManager;
            private readonly Timer _timerUpdateContent;
            private string _path;
            private int _tempImagesCount;
            private int _tempFoldersCount;

            public event Action ContentUpdated;

            public FolderContentUpdater(string path, INodeManager nodeManager)
            {
                _path = path;
                _nodeManager = nodeManager;
                // Read once from the settings at construction.
                _updateTimeoutMilliseconds = SettingsProvider.DAMSettings.UpdateFolderContentTimeoutMilliseconds;
                _timerUpdateContent = CreateCheckFolderContentUpdateTimer();
            }

            public void StartUpdateTimer()
            {
                _timerUpdateContent.Start();
            }

            public void StopUpdateTimer()
            {
                _timerUpdateContent.Stop();
                _timerUpdateContent.Close();
            }

            internal void UpdateFolderPath(string path)
            {
                _path = path;
            }

            private Timer CreateCheckFolderContentUpdateTimer()
            {
                // With AutoReset false, Elapsed fires once per Start; the handler restarts the
                // timer only while the counts keep changing.
                var timer = new Timer
                {
                    Interval = _updateTimeoutMilliseconds,
                    AutoReset = false
                };
                timer.Elapsed += CheckFolderContentUpdateTimerElapsed;
                return timer;
            }

            private void CheckFolderContentUpdateTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
            {
                lock (_syncRoot)
                {
                    var directoryInfo = new DirectoryInfo(_path);
                    // If the directory is missing, nothing fires and the timer is not restarted,
                    // so polling stops.
                    if (directoryInfo.Exists)
                    {
                        var filesList = NodeManagerHelper.GetFilteredFiles(_path, _nodeManager.BlackListManager, null, SearchOption.AllDirectories);

                        var foldersList = directoryInfo.GetDirectories("*", SearchOption.AllDirectories);
                        if (_tempFoldersCount == foldersList.Length && _tempImagesCount == filesList.Count)
                        {
                            ContentUpdated?.Invoke();
                        }
                        else
                        {
                            _tempImagesCount = filesList.Count;
                            _tempFoldersCount = foldersList.Length;
                            _timerUpdateContent.Start();
                        }
                    }
                }
            }
        }

        #endregion
    }
}
