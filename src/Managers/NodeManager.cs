/*
 * Keeps the catalog's in-memory tree of folders, collections, smart filters and search results in
 * step with the database and the file system. DAMStorage is the shared state: it holds the root
 * nodes and the folder, collection, image, path and smart-filter caches. Startup runs through
 * InitNodesAsync, which builds image models from the DB and creates the root folder, then loads
 * smart filters, the root collection and every ref folder before scheduling a low-priority
 * file-system sync. Adding a folder goes through CreateFolder, a DB tree save and the recursive
 * CreateFolderModels, which builds models synchronously and returns deferred import actions; on
 * cancellation, moved folders go back under the root. Folder removal happens either at once or
 * later from a dispatcher timer, and several DB-changing operations end by requesting a backup
 * through RaiseNodesChanged.
 */
using DBCoreWinWrapper;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Abstract;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Localizer.Helpers;
using Prism.Events;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Dialogs;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Extensions;
using Sydalin.DAM.Core.FileSystem.Commands;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers.Nodes;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.AbstractClasses;
using Sydalin.DAM.Core.Models.Import.DataModels;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Models.Nodes.SmartFilters;
using Sydalin.DAM.Core.Models.Synchronization;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Core.Storages;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Unity;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Interfaces;
using Sydalin.DAM.Core.Models.Nodes.AbstractClasses;

#pragma warning disable SA1202 // ElementsMustBeOrderedByAccess (Reviewed.)

namespace Sydalin.DAM.Core.Managers
{
    /// <summary>
    /// Manages all operations with nodes
    /// </summary>
    public class NodeManager : INodeManager
    {
        /// <summary>
        /// Guards the copy, reset and Clear of _foldersToRemove in the timer tick as one step, so a
        /// folder queued by RemoveFolderFromCatalogWithDelay is never reset or cleared halfway
        /// through a tick.
        /// </summary>
        private readonly object _timerLock = new object();

        /// <summary>
        /// Quiet period before queued folder removals run; each queue call restarts the timer, so a
        /// burst of removals is handled in one tick two minutes after the last of them.
        /// </summary>
        private readonly TimeSpan _removeFoldersFromCatalogDelay = TimeSpan.FromMinutes(2);

        private readonly IDispatcher _uiDispatcher;
        private readonly DAMStorage _storage;
        private readonly IDBManager _dbManager;
        private readonly DAMController _damController;
        private readonly ITaskManager _taskManager;
        private readonly FileSystemManager _fileSystemManager;
        /// <summary>
        /// Folders whose removal was requested with a delay; the list is emptied on every timer
        /// tick, and only entries still marked Delete at that moment are removed from the catalog.
        /// </summary>
        private readonly ConcurrentList<FolderNodeModel> _foldersToRemove;

        /// <summary>
        /// Created in Init at the end of the constructor; its tick handler is
        /// OnTimerRemoveFoldersFromCatalogTick.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _removeFoldersFromCatalogTimer;

        /// <summary>
        /// RaiseNodesChanged uses it to request a backup after DB-changing folder and image
        /// operations.
        /// </summary>
        internal readonly IBackupManager BackupManager;

        private readonly IImagesManager _imagesManager;
        private readonly IIgnorePathsProvider _ignorePathsProvider;
        /// <summary>
        /// Shared by folder loading: InitRootFolderAsync cancels and replaces it, AddAllRefFolders
        /// passes its token to the file-system sync, and StopLoadFolders cancels it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Builds and caches the smart-filter nodes during InitNodesAsync; it is given this manager
        /// along with storage, the DB manager and the images manager.
        /// </summary>
        private readonly SmartFilterNodeManager _smartFilterManager;

        /// <inheritdoc/>
        public event Action SelectedFolderDeleted;

        /// <inheritdoc/>
        public event Action RootNodesInitialized;

        /// <inheritdoc/>
        public event Action<FolderNodeModel> RootFolderAdded;

        /// <inheritdoc/>
        public event Action<FolderNodeModel> RootFolderRemoved;

        /// <inheritdoc/>
        public event Action<FolderNodeModel, IEnumerable<FolderNodeModel>> CreateAllNonAddedFolders;

        /// <inheritdoc/>
        public event Action<IReadOnlyCollection<IDAMImageModel>> ImagesWithoutFolderRemoved;

        /// <inheritdoc/>
        public IFilePathsModel BlackListManager { get; }

        /// <inheritdoc/>
        public ImportForQuickEditsManager ImportForQuickEditsManager { get; }

        /// <inheritdoc/>
        public ImportManager ImportManager { get; }

        /// <inheritdoc/>
        public IPathManager PathManager { get; }

        /// <inheritdoc/>
        public INodeNavigator NodeNavigator { get; }

        /// <inheritdoc/>
        public FoldersManager FoldersManager { get; }

        /// <inheritdoc/>
        public IFavoriteShortcutsManager FavoriteShortcutsManager { get; }

        /// <inheritdoc/>
        public AllPhotosNodeModel AllPhotosNodeModel => _storage.AllPhotosNodeModel;

        /// <inheritdoc/>
        public FolderNodeModel RootFolder => _storage.RootFolder;

        /// <inheritdoc/>
        public CollectionNodeModel RootCollection => _storage.RootCollection;

        /// <inheritdoc/>
        public RootFavoritesNodeModel RootFavorites => _storage.RootFavoritesNode;

        /// <inheritdoc/>
        public CatalogNodeModel CurrentNode => _storage.CurrentNode;

        /// <inheritdoc/>
        [Dependency]
        public IEventMediatorContainer MediatorContainer { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeManager"/> class.
        /// </summary>
        /// <param name="dbManager">DB manager.</param>
        /// <param name="storage">Node hub.</param>
        /// <param name="fileSystemManager">File system manager.</param>
        /// <param name="pathManager">Path manager.</param>
        /// <param name="taskManager">Task manager.</param>
        /// <param name="blackListManager">Images path list maker.</param>
        /// <param name="imagesManager">Images manager.</param>
        /// <param name="backupManager">Backup manager.</param>
        /// <param name="ignorePathsProvider">Provider to get paths in ignore list.</param>
        /// <param name="damController">Instance of <see cref="DAMController"/>.</param>
        /// <param name="importManager">Instance of <see cref="ImportManager"/>.</param>
        /// <param name="importForQuickEditsManager">Instance of <see cref="ImportForQuickEditsManager"/>.</param>
        /// <param name="smartFilterNameConverter">Smart filter name converter</param>
        /// <param name="dispatcher">Dispatcher instance</param>
        /// <param name="eventAggregator">Event aggregator</param>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="dbManager"/> parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="storage"/> parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="fileSystemManager"/> parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="pathManager"/> parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="taskManager"/> parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="blackListManager"/> parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="imagesManager"/> parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="backupManager"/> parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="ignorePathsProvider"/> parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="damController"/> parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="importManager"/> parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="importForQuickEditsManager"/> parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <see cref="smartFilterNameConverter"/> parameter is null.</exception>
        public NodeManager(
            IDBManager dbManager,
            DAMStorage storage,
            FileSystemManager fileSystemManager,
            IPathManager pathManager,
            ITaskManager taskManager,
            IFilePathsModel blackListManager,
            IImagesManager imagesManager,
            IBackupManager backupManager,
            IIgnorePathsProvider ignorePathsProvider,
            DAMController damController,
            ImportManager importManager,
            ImportForQuickEditsManager importForQuickEditsManager,
            ISmartFilterNameConverter smartFilterNameConverter,
            IDispatcher dispatcher,
            IEventAggregator eventAggregator)
        {
            // Each dependency is null-checked as it is stored, so a missing service throws
            // ArgumentNullException before the helper managers below are built.
            _storage = (storage ?? throw new ArgumentNullException(nameof(storage)));
            _fileSystemManager = fileSystemManager ?? throw new ArgumentNullException(nameof(fileSystemManager));
            _dbManager = dbManager ?? throw new ArgumentNullException(nameof(dbManager));
            ImportManager = importManager ?? throw new ArgumentNullException(nameof(importManager));
            BackupManager = backupManager ?? throw new ArgumentNullException(nameof(backupManager));
            ImportForQuickEditsManager = importForQuickEditsManager ?? throw new ArgumentNullException(nameof(importForQuickEditsManager));
            PathManager = pathManager ?? throw new ArgumentNullException(nameof(pathManager));
            _imagesManager = imagesManager ?? throw new ArgumentNullException(nameof(imagesManager));
            _ignorePathsProvider = ignorePathsProvider ?? throw new ArgumentNullException(nameof(ignorePathsProvider));
            _damController = damController ?? throw new ArgumentNullException(nameof(damController));
            _taskManager = taskManager ?? throw new ArgumentNullException(nameof(taskManager));
            // The helper managers built here share the same DAMStorage, so the nodes they cache or
            // select are the ones this manager reads through RootFolder, CurrentNode and the
            // caches.
            NodeNavigator = new NodeNavigator(storage, taskManager, imagesManager, eventAggregator);
            // InitRootFolderAsync replaces this source once a root folder is loaded; until then
            // StopLoadFolders cancels this one.
            _cancellationTokenSource = new CancellationTokenSource();
            FavoriteShortcutsManager = new FavoriteShortcutsManager(dbManager, storage);
            FoldersManager = new FoldersManager(ignorePathsProvider, _storage);
            _smartFilterManager = new SmartFilterNodeManager(storage, _dbManager, this, _imagesManager, smartFilterNameConverter ?? throw new ArgumentNullException(nameof(smartFilterNameConverter)));
            _foldersToRemove = new ConcurrentList<FolderNodeModel>();
            _uiDispatcher = dispatcher;
            BlackListManager = blackListManager ?? throw new ArgumentNullException(nameof(blackListManager));
            // Init must run last: it subscribes to DAMController collection updates and creates
            // the removal timer, and both handlers use the fields assigned above.
            Init();
        }

        /// <inheritdoc/>
        public async Task InitNodesAsync()
        {
            // PathManager is initialised even for a fake DB; everything after it needs real DB
            // data and is skipped when IsFake is set.
            PathManager.Init();
            if (!_dbManager.IsFake)
            {
                List<IDBImageWrapper> dbImages = await _dbManager.GetAllImagesAsync().ConfigureAwait(false);
                // Each DB record becomes an image model through CreateNewImageAsync, in parallel;
                // blocking on each task's Result gathers them, and records that yield null are
                // dropped, so models can be shorter than dbImages.
                var models = dbImages
                             .AsParallel()
                             .Select(async x => await _imagesManager.CreateNewImageAsync(x).ConfigureAwait(false))
                             .Select(x => x.Result)
                             .Where(x => x != null)
                             .ToList();
                // The root folder must exist before the next step, because folder models are
                // attached under it. Creating it also swaps in the cancellation token source whose
                // token is read just below, so the sync uses the fresh token.
                await InitRootFolderAsync().ConfigureAwait(false);
                // Image states, smart filters and the root collection load alongside all ref
                // folders; both branches must finish before the saved current node is restored,
                // since that node may be any of them.
                await Task.WhenAll(
                              InitNodesAsync(models),
                              AddAllRefFolders(_cancellationTokenSource.Token)).ConfigureAwait(false);
                NodeNavigator.SetCurrentNodeFromSettings();
            }
        }

        /// <inheritdoc/>
        public void RaiseNodesChanged()
        {
            // Each catalog change reported here only requests a backup; BackupManager decides when
            // the backup runs.
            BackupManager.RequestBackup();
        }

        private async Task InitNodesAsync(List<IDAMImageModel> dbImages)
        {
            // The three loads run concurrently, and all of them must complete before the saved
            // view mode is checked and RootNodesInitialized is raised.
            await Task.WhenAll(
                          _imagesManager.SetCurrentImagesStatesAsync(dbImages),
                          InitSmartFiltersAsync(dbImages),
                          InitRootCollectionAsync()).ConfigureAwait(false);

            // Settings are corrected before RootNodesInitialized fires, so listeners read an
            // already validated document guid and view mode.
            ValidateCurrentViewModeFromSettings();
            RootNodesInitialized?.Invoke();
            // Child collections are requested without waiting. OnChildCollectionsGotten turns a
            // parent's child list into models and then requests the next level for each child.
            _dbManager.GetChildCollectionsAsync(_storage.RootCollection).DontAwait();
        }

        private Task InitSmartFiltersAsync(List<IDAMImageModel> dbImages)
        {
            return _smartFilterManager.InitSmartFiltersAsync(dbImages);
        }

        /// <inheritdoc/>
        public Task<DBSmartFilterWrapper> GetSmartFilterAsync(DefaultSmartFiltersEnum type)
        {
            return _dbManager.GetSmartFilterAsync(type);
        }

        /// <inheritdoc/>
        public Task<DBImageSelectWrapper> GetSmartFilterQueryAsync(DBSmartFilterWrapper smartFilter)
        {
            return _dbManager.GetSmartFilterQueryAsync(smartFilter);
        }

        /// <inheritdoc/>
        public bool HasNodes()
        {
            // Null-conditional access makes a missing root folder or a missing children list count
            // as having no nodes, so the method gives false instead of throwing.
            var hasSubFolders = RootFolder?.Children?.Any();
            return hasSubFolders == true;
        }

        /// <inheritdoc/>
        public void CreateSubfolder(FolderNodeModel parent)
        {
            // With no explicit parent, the current node is used only if it is a folder; when the
            // current node is a collection or smart filter, parent stays null and nothing is
            // created.
            parent = parent ?? _storage.CurrentNode as FolderNodeModel;
            if (parent != null)
            {
                // The requested name is "New folder". The command returns the path it actually
                // created, and that returned path, not this one, becomes the model's path; a null
                // or empty result means no model is added.
                var newSubfolderPath = Path.Combine(parent.Path, "New folder");
                using (NewSubfolderCommand newSubfolderCommand = _fileSystemManager.CreateNewSubfolderCommand(newSubfolderPath))
                {
                    var result = newSubfolderCommand.Execute();
                    if (!string.IsNullOrEmpty(result))
                    {
                        // selectOnAdd and renameOnAdd are both true, so the new node is selected
                        // and put into rename mode when the parent adds it.
                        var initParameters = new AddFolderParameters(result, parent, selectOnAdd: true, renameOnAdd: true);
                        CreateNewFolderModel(initParameters);
                    }
                }
            }
        }

        /// <inheritdoc/>
        public bool TryUpdateFolderPath(FolderNodeModel folderModel, string path)
        {
            // If another ref folder in the hierarchy already uses the path, the rename is blocked;
            // the overload below then only refreshes accessibility and returns false.
            var anyFolderContainsPath = SearchModelHelper.SearchIsAnyRefFolderInHierarchyExists(_storage.RootFolder, folderModel, path);
            return TryUpdateFolderPath(folderModel, path, anyFolderContainsPath);
        }

        /// <inheritdoc/>
        public bool TryUpdateFolderPath(FolderNodeModel folderModel, string path, bool anyFolderContainsPath)
        {
            // Short-circuit: RenamePathInDb runs only when no other folder owns the path, so a
            // conflict never touches the DB.
            var isFolderModelPathUpdated = !anyFolderContainsPath
                                      && folderModel.RenamePathInDb(path);
            if (isFolderModelPathUpdated)
            {
                folderModel.RaiseNodeRenamed();
                // After a successful rename the folder is resynchronised with disk. Files at the
                // new path that are not yet in the catalog are imported, and catalog data that no
                // longer exists is validated, both without cancellation.
                var nonAddedData = GetValidatedNonAddedData(folderModel, CancellationToken.None);
                ImportManager.AddValidatedDataToFolder(folderModel, nonAddedData, CancellationToken.None);
                folderModel.ValidateAllNonExistingData(CancellationToken.None);
                // Running InitFolderModel again with the current parent adds the folder to its
                // parent only if the FolderCache add succeeds, and raises RootFolderAdded when the
                // parent is the root.
                InitFolderModel(folderModel, folderModel.GetParent(), false, false);
            }

            // Accessibility is refreshed whether or not the rename happened.
            folderModel.RefreshAccessibility();

            return isFolderModelPathUpdated;
        }

        // This method was refactored to create folder nodes in a fast synchronous way and perform all
        // another procedures asynchronously.

        /// <inheritdoc/>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need for object to have all asynchronous operations be stopped even in case of errors.")]
        public FolderImportProgressDTO CreateFolderModels(IFolderTreeNode treeNodeDto, AddFolderParameters parameters, ProgressReporter progressReporter, CancellationToken token)
        {
            // Throws ArgumentNullException for a null node, or for a node without RefFolder or
            // Path, before any model is created.
            CreateFolderInputDataValidation(treeNodeDto);

            var progressDto = new FolderImportProgressDTO();
            FolderNodeModel newFolder = null;

            try
            {
                // The node's RefFolder, checked above, supplies the DB record for the new model,
                // which is attached to the parent right away.
                newFolder = CreateFolderNodeModel(treeNodeDto.RefFolder, parameters.Parent);
                InitFolderModel(newFolder, parameters.Parent, parameters.SelectOnAdd, parameters.RenameOnAdd);

                // Cancellation is checked after the model is attached, so a cancel here reaches
                // the catch below, which removes the just-added folder when it sits directly under
                // the root.
                token.ThrowIfCancellationRequested();

                Action importImagesAction;
                progressDto.FolderToSelect = newFolder;

                // Building the action may scan the folder on disk now (see CreateImportAction),
                // while the import itself waits until the caller invokes the action.
                importImagesAction = CreateImportAction(parameters, progressReporter, progressDto, newFolder, token);

                // For performance reason import images actions are run after the whole folder structure
                // is being initialized.
                progressDto.ImportActions.Add(importImagesAction);

                // Catalog folders whose ids the tree node lists are moved under the new folder and
                // recorded, so a cancellation can move them back.
                SetNewParentModel(treeNodeDto, progressDto, newFolder);

                // Recursion: each child gets its own CreateFolderModels call, and its actions,
                // image count and re-parented folders are merged into this progress object.
                CreateFolderModelsForChildItems(treeNodeDto, progressReporter, progressDto, newFolder, token);

                return progressDto;
            }
            catch (OperationCanceledException)
            {
                // Revert folders to its original parent if any exists
                foreach (FolderNodeModel folder in progressDto.ParentChangedFolders)
                {
                    // Moved folders go back under RootFolder, whichever parent they had before.
                    folder.ChangeParent(RootFolder);
                }

                // Only a new folder placed directly under the root is removed here; nested new
                // folders are left to the outer recursive calls, which receive the same exception
                // rethrown.
                if (newFolder != null && newFolder.IsParentRoot)
                {
                    RemoveFolderFromApplication(newFolder);
                }

                // Rethrowing lets each level of the recursion run its own rollback before the
                // exception reaches the caller.
                throw;
            }
        }

        private FolderNodeModel CreateFolderNodeModel(DBRefFolderWrapper refFolder, FolderNodeModel parent)
        {
            // Every folder model gets this manager, the shared services and MediatorContainer;
            // InitRootFolderAsync builds the root folder separately, with a null PathManager.
            return new FolderNodeModel(refFolder, parent, this, _fileSystemManager, _dbManager, PathManager, _imagesManager, MediatorContainer);
        }

        private Action CreateImportAction(AddFolderParameters parameters, ProgressReporter progressReporter, FolderImportProgressDTO result, FolderNodeModel newFolder, CancellationToken token)
        {
            Action importAction;
            var importManager = ImportManager;

            // When metadata is supplied, images are imported from it and the folder is not
            // scanned; ImagesCount is not increased on this path.
            if (parameters.ImagesMetadata != null)
            {
                importAction = () => importManager.AddImagesToFolder(newFolder, parameters.ImagesMetadata, progressReporter, token);
            }
            else
            {
                // Otherwise the folder's top level is scanned now and filtered through
                // BlackListManager, and the file count is added at once so the caller knows the
                // total before any action runs. Example: 40 images and 3 documents add 43 to
                // ImagesCount.
                List<FileInfo> imageFileInfos = BlackListManager.GetFilteredImagePaths(newFolder.Path, null, SearchOption.TopDirectoryOnly);
                List<FileInfo> documentPaths = BlackListManager.GetFilteredDocumentPaths(newFolder.Path);

                result.ImagesCount += imageFileInfos.Count + documentPaths.Count;

                // The scan results are captured in the closure. Invoking the action starts the
                // async import without awaiting it, so the action returns before the import
                // finishes.
                importAction = () => importManager.AddImagesToFolderAsync(newFolder, token, imageFileInfos, documentPaths, false, progressReporter).DontAwait();
            }

            return importAction;
        }

        private void SetNewParentModel(IFolderTreeNode treeNodeDto, FolderImportProgressDTO result, FolderNodeModel newFolder)
        {
            foreach (var folderId in treeNodeDto.ExistingFolderIds)
            {
                // Each listed id is resolved through FolderCache, and that model is moved under
                // the new folder.
                FolderNodeModel refFolder = _storage.FolderCache.GetOrAddByFirstKey(folderId);
                refFolder.ChangeParent(newFolder);
                result.ParentChangedFolders.Add(refFolder);
            }
        }

        private void CreateFolderModelsForChildItems(
            IFolderTreeNode treeNodeDto,
            ProgressReporter progressReporter,
            FolderImportProgressDTO result,
            FolderNodeModel newFolder,
            CancellationToken token)
        {
            // Create all children folders for "New Subfolder" folder.
            foreach (IFolderTreeNode child in treeNodeDto.Children)
            {
                // Each child uses the relative path from its tree node and carries its own image
                // metadata; selectOnAdd is true, and renameOnAdd keeps its default.
                var path = child.RelativePath.WinPath;
                var childFolderParameters = new AddFolderParameters(
                    path,
                    newFolder,
                    child.Images,
                    selectOnAdd: true);
                // The same token is passed down, so a cancel at any depth unwinds the whole tree.
                FolderImportProgressDTO importBySubdirectoriesData = CreateFolderModels(child, childFolderParameters, progressReporter, token);
                result.ImportActions.AddRange(importBySubdirectoriesData.ImportActions);
                result.ImagesCount += importBySubdirectoriesData.ImagesCount;
                result.ParentChangedFolders.AddRange(importBySubdirectoriesData.ParentChangedFolders);
            }
        }

        private void CreateFolderInputDataValidation(IFolderTreeNode treeNodeDto)
        {
            if (treeNodeDto == null)
            {
                throw new ArgumentNullException(nameof(treeNodeDto));
            }

            if (treeNodeDto.RefFolder == null || treeNodeDto.Path == null)
            {
                throw new ArgumentNullException();
            }
        }

        /// <inheritdoc/>
        public void SaveToDBAndFetchTree(IFolderTreeNode rootNode, DBVolumeWrapper volume)
        {
            // Saves the whole tree in one DB call, including the wrapper root node that
            // CreateFolder creates.
            _dbManager.SaveAndFetchTree(rootNode, volume);
        }

        /// <inheritdoc/>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need for object to have all asynchronous operations be stopped even in case of errors.")]
        public FolderImportProgressDTO CreateFolder(AddFolderParameters parameters, ProgressReporter progressReporter, CancellationToken token)
        {
            var progressDto = new FolderImportProgressDTO();
            FolderTreeNodeDTO rootTreeNodeDto = null;

            try
            {
                // A path on the ignore list yields an empty progress object: no actions, zero
                // images and no folder to select.
                if (!_ignorePathsProvider.IsIgnoreListContainsPath(parameters.Path))
                {
                    var directoryInfo = new DirectoryInfo(parameters.Path);
                    // Only OperationCanceledException is caught below; other exceptions from
                    // validation or import reach the caller unchanged.
                    _ignorePathsProvider.ValidateDirectoryForSydalinCatalog(directoryInfo);

                    // If current folder is already in catalog then just move its inner model to a new parent
                    // There is no need to import images from the folder or do anything with its subfolders
                    if (!NodeManagerHelper.TryGetDirectory(directoryInfo.FullName, _storage, out FolderNodeModel folderModel))
                    {
                        // When the direct lookup fails, the ref-folder hierarchy under RootFolder
                        // is searched for the path.
                        folderModel = SearchModelHelper.GetExistingRefFolder(RootFolder, parameters.Path);
                    }

                    if (folderModel != null)
                    {
                        // Adding an already catalogued folder under the root leaves it where it
                        // is; under any other parent it is moved there and recorded for rollback.
                        if (parameters.Parent != RootFolder)
                        {
                            // The state is read before MoveTo, so the check below sees the
                            // folder's state from before the move.
                            FileSystemOperationEnum previosFolderState = folderModel.CurrentFileSystemOperation;
                            folderModel.MoveTo(parameters.Parent);
                            progressDto.ParentChangedFolders.Add(folderModel);

                            // When we add a folder that was previously deleted we should restore all nested images.
                            if (previosFolderState == FileSystemOperationEnum.Delete)
                            {
                                // For a folder that was in the Delete state, its images are
                                // reloaded from ImageCache by path id and announced through
                                // RaiseNewImagesAdded.
                                SetFolderImagesFromDB(folderModel);
                                _imagesManager.RaiseNewImagesAdded(folderModel.Images?.ToList());
                            }
                        }

                        progressDto.FolderToSelect = folderModel;
                    }
                    else
                    {
                        // A new folder is wrapped in a root tree node tied to the parent's DB
                        // folder, so the scanned tree hangs under the chosen parent when it is
                        // saved.
                        VolumeModel volume = PathManager.GetVolumeModelForPath(parameters.Path);
                        DBRefFolderWrapper parentDto = parameters.Parent.DBFolder;
                        rootTreeNodeDto = new FolderTreeNodeDTO(directoryInfo, parentDto);

                        // IncludeSubdirectories decides whether the tree reaches below the folder;
                        // a null tree means nothing is saved and the progress object stays empty.
                        var treeNodeDto = FoldersManager.GetDirectoryTree(parameters.Path, volume, token, parameters.IncludeSubdirectories);
                        if (treeNodeDto != null)
                        {
                            rootTreeNodeDto.AddChild(treeNodeDto);
                            SaveToDBAndFetchTree(rootTreeNodeDto, volume.DBVolume);
                            var importBySubdirectoriesData = new List<FolderImportProgressDTO>();

                            // The wrapper itself gets no model; only its children, the scanned
                            // tree, become models, each under parameters.Parent.
                            foreach (IFolderTreeNode child in rootTreeNodeDto.Children)
                            {
                                FolderImportProgressDTO importBySubdirectoriesResult = CreateFolderModels(child, parameters, progressReporter, token);
                                progressDto.ImportActions.AddRange(importBySubdirectoriesResult.ImportActions);
                                progressDto.ImagesCount += importBySubdirectoriesResult.ImagesCount;
                                progressDto.ParentChangedFolders.AddRange(importBySubdirectoriesResult.ParentChangedFolders);
                                importBySubdirectoriesData.Add(importBySubdirectoriesResult);
                            }

                            // The folder to select comes from the first child, which is the top of
                            // the scanned tree; with no children it is null.
                            progressDto.FolderToSelect = importBySubdirectoriesData.FirstOrDefault()?.FolderToSelect;
                        }
                    }
                }

                return progressDto;
            }
            catch (OperationCanceledException)
            {
                // Revert folders to its original parent if any exists
                foreach (FolderNodeModel folder in progressDto.ParentChangedFolders)
                {
                    folder.ChangeParent(RootFolder);
                }

                // Only a tree that reports IsInitialized is cleared from the DB; a cancel before
                // the tree object was built leaves rootTreeNodeDto null and skips this step.
                if (rootTreeNodeDto?.IsInitialized == true)
                {
                    _dbManager.ClearTree(rootTreeNodeDto);
                }

                throw;
            }
        }

        /// <inheritdoc/>
        public void RemoveFolderFromCatalogWithDialog(FolderNodeModel folderModel)
        {
            // Removal happens only if the user confirms in the dialog; otherwise nothing changes.
            var deleteRootFolderDialog = new DeleteRootFolderDialog();
            if (deleteRootFolderDialog.ConfirmDeleteFolder())
            {
                RemoveFolderFromCatalogImmediately(folderModel);
            }
        }

        /// <inheritdoc/>
        public void RemoveFolderFromCatalogImmediately(FolderNodeModel folderModel)
        {
            // Images that are open or lost are left out of the list passed to the DB removal; only
            // the remaining images' DB records are removed with the folder.
            var dbImages = GetAllImagesByFolderModel(folderModel)
                          .Where(x => !x.IsOpened && !x.IsLost)
                          .ToList()
                          .Select(x => x.DBImage)
                          .ToList();

            // DB removal comes first, and it raises SelectedFolderDeleted if this was the saved
            // selected node; then the models are detached and RootFolderRemoved is raised.
            RemoveDBFolder(folderModel, dbImages);
            RemoveFolderFromApplication(folderModel);
        }

        /// <inheritdoc/>
        public void RemoveFolderFromCatalogWithDelay(FolderNodeModel folderModel)
        {
            // Stopping and then starting the DispatcherTimer restarts its interval, so the tick
            // moves to two minutes after the latest call.
            _removeFoldersFromCatalogTimer.Stop();

            lock (_timerLock)
            {
                _foldersToRemove.Add(folderModel);
            }

            _removeFoldersFromCatalogTimer.Start();

            // The folder leaves the tree now but stays in the caches, because false skips
            // RemoveFromCache. The DB removal waits for the tick and happens only if the folder is
            // still marked Delete then.
            RemoveFolderFromApplication(folderModel, false);
        }

        /// <inheritdoc/>
        public bool RenameFolder(FolderNodeModel folderModel, string newPath)
        {
            var isSuccess = false;
            // The new path is split into its volume and a path relative to that volume, which is
            // the form the DB rename takes.
            VolumeModel volume = PathManager.GetVolumeModelForPath(newPath);
            OSPath path = volume.GetPathWithoutVolume(newPath);

            _dbManager.ClearDanglingPaths();

            // If the path cache already holds an entry whose full path equals newPath, the rename
            // counts as a success without a DB rename or backup request.
            _storage.PathCache.TryGetValueBySecondKey(newPath, out FolderPathModel existingPath);

            if (existingPath?.FullPath.Equals(newPath) == true)
            {
                isSuccess = true;
            }
            else
            {
                if (existingPath != null)
                {
                    // Otherwise a cached entry found under newPath is removed before the rename,
                    // so the cache can be rebuilt from the DB result.
                    _storage.PathCache.TryRemove(existingPath, out _);
                }

                DBRefFolderTreeWrapper renamedRefFolder = _dbManager.RenameFolder(folderModel, volume.DBVolume, path);

                if (renamedRefFolder != null)
                {
                    // The DB returns the renamed subtree. The volume id of its root picks the
                    // VolumeModel from storage, and PathManager refreshes the cached paths for
                    // that subtree.
                    DBRefFolderNodeWrapper root = renamedRefFolder.RootNode;
                    var volumeId = root.FolderWithPath.DbPath.VolumeId;
                    VolumeModel volumeModel = _storage.Volumes.FirstOrDefault(x => x.VolumeId == volumeId);
                    PathManager.UpdatePathsCache(root, volumeModel);
                    isSuccess = true;
                }

                // A backup is requested after every attempted rename, including one where the DB
                // returned null and the method returns false.
                RaiseNodesChanged();
            }

            return isSuccess;
        }

        private FolderNodeModel CreateNewFolderModel(AddFolderParameters parameters)
        {
            var parent = parameters.Parent;

            var directoryInfo = new DirectoryInfo(parameters.Path);
            // The volume is chosen from both the path and the parent, and the DB record is created
            // synchronously with the directory's name and the parent's id.
            VolumeModel volume = PathManager.GetVolumeModelForNewFolder(parameters.Path, parent);
            OSPath path = volume.GetPathWithoutVolume(parameters.Path);

            FolderNodeModel folderModel = null;
            DBFolderWithPath dbFolder = _dbManager.AddFolderSync(directoryInfo.Name, parent.Id, path, volume);
            // A null DB result returns null, with no model and no event.
            if (dbFolder != null)
            {
                PathManager.GetPathModelById(dbFolder.DbPath.Id);
                folderModel = CreateFolderNodeModel(dbFolder.DBFolder, parent);

                InitFolderModel(folderModel, parent, parameters.SelectOnAdd, parameters.RenameOnAdd);
            }

            return folderModel;
        }

        private void RemoveFolderFromApplication(FolderNodeModel folderModel, bool removeFromCache = true)
        {
            // With removeFromCache false, cache entries survive and only the tree and the
            // child-node images are cleared; RootFolderRemoved fires in both cases, whatever the
            // folder's parent is.
            if (removeFromCache)
            {
                folderModel.RemoveFromCache();
            }

            folderModel.RemoveAllImagesFromChildNodes(removeFromCache);
            folderModel.Remove(false);
            RootFolderRemoved?.Invoke(folderModel);
        }

        private FolderNodeModel CreateNewFolderModel(DBRefFolderWrapper folderDTO, FolderNodeModel parent)
        {
            // Used when loading from the DB: nothing is selected or renamed on add.
            FolderNodeModel folder = CreateFolderNodeModel(folderDTO, parent);
            InitFolderModel(folder, parent, false, false);
            return folder;
        }

        private void InitFolderModel(FolderNodeModel newFolder, FolderNodeModel parent, bool selectOnAdd, bool renameOnAdd)
        {
            // A null parent makes this a no-op: no cache entry, no AddChild and no event.
            if (parent != null)
            {
                // The folder joins its parent only when TryAdd succeeds, so a failed add leaves
                // the parent's children unchanged; RootFolderAdded is still raised for a child of
                // the root.
                var isSuccess = _storage.FolderCache.TryAdd(newFolder);
                if (isSuccess)
                {
                    parent.AddChild(newFolder, raiseEvent: true, selectOnAdd: selectOnAdd, renameOnAdd: renameOnAdd);
                }

                if (RootFolder == parent)
                {
                    RootFolderAdded?.Invoke(newFolder);
                }
            }
        }

        private void RemoveDBFolder(FolderNodeModel folderNodeModel, List<IDBImageWrapper> dbImages = null)
        {
            // The selection check runs before the DB removal and compares the folder's generated
            // node id with the saved selected node id.
            if (GetIsSelectedFolderDeleted(folderNodeModel))
            {
                SelectedFolderDeleted?.Invoke();
            }

            // dbImages is null when the caller gives no list; RemoveFolderFromCatalogImmediately
            // always passes one.
            _dbManager.RemoveFolder(folderNodeModel.DBFolder, dbImages);
            RaiseNodesChanged();
        }

        /// <inheritdoc/>
        public bool HasCollections()
        {
            var hasSubCollections = RootCollection?.Children?.Any();
            return hasSubCollections == true;
        }

        /// <inheritdoc/>
        public async Task CreateCollectionAsync(CollectionNodeModel parent = null, List<IDAMImageModel> images = null)
        {
            // Without a parent, the album goes under the root collection.
            if (parent == null)
            {
                parent = _storage.RootCollection;
            }

            // The DB record is created synchronously with the translated default name; the model
            // is then cached by id and attached before any images are linked.
            DBFilterWrapper newCollectionDtO = _dbManager.CreateCollectionSync(TranslatorExtension.Translate("New Album"), parent.Id);
            var newCollection = new CollectionNodeModel(newCollectionDtO, parent, this);

            _storage.CollectionCache.Add(newCollection.Id, newCollection);
            parent.AddChild(newCollection);

            if (images != null)
            {
                // ConfigureAwait(true) resumes on the captured context, so RaiseCollectionCreated
                // below runs there, after the images are linked.
                await LinkImagesWithCollectionAsync(newCollection, images).ConfigureAwait(true);
            }

            parent.RaiseCollectionCreated(newCollection);
        }

        /// <inheritdoc/>
        public void CreateSearchQuery(string pattern, List<IDAMImageModel> images)
        {
            // A single search-results node is shared: each new query clears its previous results
            // and text, loads the new ones and makes the node current.
            RecentlySearchedNodeModel recentlySearchedNode = _storage.SearchQueriesRootNodeModel;
            recentlySearchedNode.Clear();
            recentlySearchedNode.AddImagesToFilter(images);
            recentlySearchedNode.SetQueryText(pattern);
            recentlySearchedNode.RaiseGalleryImagesUpdated(images, ImagesUpdateModeEnum.Replace);
            NodeNavigator.SetCurrentNode(recentlySearchedNode);
        }

        /// <inheritdoc/>
        public void UpdateCollection(DBFilterWrapper dbFilterWrapper)
        {
            _dbManager.UpdateCollection(dbFilterWrapper);
        }

        /// <inheritdoc/>
        public async Task LinkImagesWithCollectionAsync(CollectionNodeModel collection, List<IDAMImageModel> images)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            if (images == null)
            {
                throw new ArgumentNullException(nameof(images));
            }

            var addedImages = new List<IDAMImageModel>();

            foreach (IDAMImageModel image in images)
            {
                // Images already in the collection are skipped. Each new link is awaited in turn,
                // so the DB writes happen one at a time in list order.
                if (!collection.ContainsImage(image))
                {
                    await _dbManager.AddImageToCollectionAsync(image.DBImage, collection.DBCollection).ConfigureAwait(false);
                    addedImages.Add(image);
                }
            }

            // The model receives only the newly linked images, and the update is marshalled to the
            // UI dispatcher.
            await _uiDispatcher.InvokeAsync(() => collection.AddChildImageModels(addedImages)).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public void RemoveCollectionFromCatalog(CollectionNodeModel collectionModel)
        {
            // The model is detached from its parent before the DB record is removed;
            // CollectionCache is not touched here, and RemoveCollectionFromCache is the separate
            // call that clears it.
            collectionModel.Parent.RemoveChild(collectionModel);
            _dbManager.RemoveCollection(collectionModel.DBCollection);
        }

        /// <inheritdoc/>
        public void RemoveImageFromCollection(IDBImageWrapper dBImage, DBFilterWrapper dBCollection)
        {
            dBImage = dBImage ?? throw new ArgumentNullException(nameof(dBImage));
            dBCollection = dBCollection ?? throw new ArgumentNullException(nameof(dBCollection));
            _dbManager.RemoveImageFromCollection(dBImage, dBCollection);
        }

        /// <inheritdoc/>
        public void RemoveCollectionFromCache(long collectionId)
        {
            // TryRemove discards the removed item and ignores an id that is not present.
            _storage.CollectionCache.TryRemove(collectionId, out _);
        }

        /// <inheritdoc/>
        public void RemoveFolderFromCache(FolderNodeModel folder)
        {
            _storage.FolderCache.TryRemove(folder, out _);
        }

        /// <inheritdoc/>
        public void RemoveSmartFilterFromCache(long smartFilterId)
        {
            _storage.SmartFilterCache.TryRemove(smartFilterId, out _);
        }

        /// <inheritdoc/>
        public void UpdateIsImagesInQuery(IReadOnlyCollection<IDAMImageModel> images, SmartFilterNodeModel smartFilterModel)
        {
            _dbManager.UpdateIsImagesInQuery(images, smartFilterModel);
        }

        /// <inheritdoc/>
        public void RaiseImagesWithoutFolderRemoved(IReadOnlyCollection<IDAMImageModel> imagesToRemove)
        {
            ImagesWithoutFolderRemoved?.Invoke(imagesToRemove);
        }

        /// <inheritdoc/>
        public void MoveImages(List<IDAMImageModel> images, FolderNodeModel originalFolder, FolderNodeModel destinationFolder)
        {
            images = images ?? throw new ArgumentNullException(nameof(images));
            originalFolder = originalFolder ?? throw new ArgumentNullException(nameof(originalFolder));
            destinationFolder = destinationFolder ?? throw new ArgumentNullException(nameof(destinationFolder));

            // The delete mark is cleared on every image passed in before any move, including
            // images whose move later fails.
            images.ForEach(x => x.SetMarkedToDelete(false));

            // Only images whose file move succeeded are carried forward; the rest stay in the
            // original folder's node.
            var movedImages = GetMovedImages(images, destinationFolder);

            _imagesManager.ChangeImagesFolder(movedImages, destinationFolder?.FolderPathModel);

            originalFolder.RemoveImagesFromNode(movedImages);
            destinationFolder.AddChildImageModels(movedImages, true);

            // The backup is requested after both node image lists are updated.
            RaiseNodesChanged();
        }

        /// <inheritdoc/>
        public void ChangeImagesRefFolder(List<IDAMImageModel> images, FolderNodeModel sourceFolder, FolderNodeModel destinationFolder)
        {
            // Unlike MoveImages, no files are moved; only the images' folder path and the two
            // nodes' image lists change.
            _imagesManager.ChangeImagesFolder(images, destinationFolder.FolderPathModel);
            sourceFolder.RemoveImagesFromNode(images);
            destinationFolder.AddChildImageModels(images, true);
            RaiseNodesChanged();
        }

        /// <inheritdoc/>
        public Task AddNewFolderAsync(IEnumerable<AddFolderParameters> parameters)
        {
            // The importer is resolved from the container on each call, and null is passed as its
            // second argument.
            return IOContainer.Instance.Resolve<Models.Import.IFolderImporter>().AddNewFolderAsync(parameters, null);
        }

        /// <inheritdoc/>
        public async Task CopyImagesAsync(IReadOnlyCollection<IDAMImageModel> images, FolderNodeModel destinationFolder)
        {
            if (images == null)
            {
                throw new ArgumentNullException(nameof(images));
            }

            if (destinationFolder == null)
            {
                throw new ArgumentNullException(nameof(destinationFolder));
            }

            var newImages = new List<IDAMImageModel>();
            foreach (IDAMImageModel image in images)
            {
                // The copy reports the file name it created through name, and the DB copy uses
                // that name, so the record matches the file on disk.
                image.Copy(destinationFolder.Path, out var name);
                var dbCopiedImage = _dbManager.CopyImage(image, name, destinationFolder);

                // Each copy becomes a model and enters ImageCache one at a time, but the
                // destination node receives all of them in one call after the loop.
                var imageModel = await _imagesManager.CreateDAMImageModelAsync(dbCopiedImage).ConfigureAwait(false);
                _storage.ImageCache.TryAdd(imageModel);
                newImages.Add(imageModel);
            }

            destinationFolder.AddChildImageModels(newImages, true);
        }

        private List<IDAMImageModel> GetMovedImages(
            List<IDAMImageModel> images,
            FolderNodeModel destinationFolder)
        {
            var actuallyMovedImages = new List<IDAMImageModel>(images.Count);

            for (var i = 0; i < images.Count; i++)
            {
                var imageModel = images[i];

                using (MoveImageCommand moveImageCommand = _fileSystemManager.CreateMoveImageCommand(imageModel, destinationFolder))
                {
                    // A null or empty path means the move did not happen, and that image is left
                    // out of the result.
                    var resultFilePath = moveImageCommand.Execute();
                    if (!string.IsNullOrEmpty(resultFilePath))
                    {
                        // The stored file name is taken from the returned path, so the DB record
                        // follows the name the command actually used at the destination.
                        imageModel.DBImage.FileName = Path.GetFileName(resultFilePath);
                        actuallyMovedImages.Add(imageModel);
                    }
                }
            }

            return actuallyMovedImages;
        }

        /// <inheritdoc/>
        public Task<ImportInformationDataModel> GetCurrentImportInfoAsync()
        {
            return _imagesManager.GetCurrentImportInfoAsync();
        }

        /// <inheritdoc/>
        internal void CleanDanglingImages(IReadOnlyCollection<IDAMImageModel> images)
        {
            _imagesManager.CleanDanglingImages(images);
        }

        private void Init()
        {
            // Child-collection lists raised by DAMController are handled by
            // OnChildCollectionsGotten.
            _damController.ChildCollectionsUpdated += OnChildCollectionsGotten;

            // The timer calls OnTimerRemoveFoldersFromCatalogTick after the two-minute delay;
            // RemoveFolderFromCatalogWithDelay stops and restarts it.
            _removeFoldersFromCatalogTimer = DispatcherTimerHelper.NewTimer(_removeFoldersFromCatalogDelay, OnTimerRemoveFoldersFromCatalogTick);
        }

        private void OnTimerRemoveFoldersFromCatalogTick()
        {
            List<FolderNodeModel> folderNodes;
            lock (_timerLock)
            {
                // A snapshot taken under the lock picks the folders that are still marked Delete;
                // a queued folder whose operation has changed since it was queued is dropped.
                folderNodes = _foldersToRemove
                                .GetSafeCopy()
                                .Where(x => x.CurrentFileSystemOperation == FileSystemOperationEnum.Delete)
                                .ToList();

                // Every queued folder's operation is reset to None, including those about to be
                // removed, and the queue is emptied before the lock is released.
                foreach (FolderNodeModel folderToRemove in _foldersToRemove)
                {
                    folderToRemove.CurrentFileSystemOperation = FileSystemOperationEnum.None;
                }

                _foldersToRemove.Clear();
            }

            // The removals run outside the lock, so a new queue call made during the DB work does
            // not wait. Example: with three folders queued and one no longer marked Delete, two
            // are removed and all three end with state None.
            foreach (FolderNodeModel folderNodeModel in folderNodes)
            {
                RemoveFolderFromCatalogImmediately(folderNodeModel);
            }
        }

        private async Task<RootFolderNodeModel> InitRootFolderAsync()
        {
            // If the DB has no root folder, storage is left untouched, null is returned and the
            // cancellation token source is not replaced.
            DBRefFolderWrapper rootFolder = await _dbManager.GetRootFolderAsync().ConfigureAwait(false);

            if (rootFolder != null)
            {
                // Any folder loading still running under the old token is cancelled before a new
                // source is installed for the loads that follow.
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();
                // The root folder model is built with a null parent and a null PathManager, and it
                // is cached like any other folder.
                _storage.RootFolder = new RootFolderNodeModel(rootFolder, null, this, _fileSystemManager, _dbManager, null, _imagesManager, MediatorContainer);
                _storage.FolderCache.TryAdd(_storage.RootFolder);
                return _storage.RootFolder;
            }

            return null;
        }

        private FolderNodeModel GetParentRefFolder(DBRefFolderWrapper childFolder, Dictionary<long, DBRefFolderWrapper> dbRefFolders)
        {
            // A null child or a negative ParentId means there is no parent, and null is returned.
            long parentId = childFolder?.ParentId ?? -1;
            if (parentId < 0)
            {
                return null;
            }

            // A cached parent is used as it is; otherwise it is built from its DB record,
            // recursing upward until a cached or top-level ancestor is reached.
            _storage.FolderCache.TryGetValueByFirstKey(parentId, out var parentFolder);
            if (parentFolder == null)
            {
                // The parent's record is looked up directly in the dictionary, so its id must be
                // among the loaded ref folders, or KeyNotFoundException is thrown.
                DBRefFolderWrapper parentDbFolder = dbRefFolders[parentId];
                // If the parent's own parent is this child, the recursion stops and null is
                // returned, which keeps a two-folder loop from recursing without end.
                if (parentDbFolder?.ParentId != childFolder?.Id)
                {
                    parentFolder = GetOrCreateRefFolderModel(parentDbFolder, dbRefFolders);
                }
            }

            return parentFolder;
        }

        private async Task AddAllRefFolders(CancellationToken cancellationToken)
        {
            // All ref folders are loaded in one query and indexed by id, so any folder can find
            // its parent's record while the tree is built in list order.
            List<DBRefFolderWrapper> allRefFolders = await _dbManager.GetAllRefFoldersAsync().ConfigureAwait(false);
            var foldersToSynchronize = new List<FolderNodeModel>();
            Dictionary<long, DBRefFolderWrapper> dictionary = allRefFolders.ToDictionary(dbRefFolder => dbRefFolder.Id, dbRefFolder => dbRefFolder);
            // Parents may come after their children in the list; GetOrCreateRefFolderModel builds
            // missing ancestors first, and the cache makes the later visit return the existing
            // model.
            foreach (DBRefFolderWrapper folder in allRefFolders)
            {
                // Records that yield no model (null) are not synchronised.
                FolderNodeModel refFolder = GetOrCreateRefFolderModel(folder, dictionary);
                if (refFolder != null)
                {
                    foldersToSynchronize.Add(refFolder);
                }
            }

            // Synchronisation is only scheduled here; the method returns before any file-system
            // work starts.
            StartSynchronizeCatalogAndFileSystemData(foldersToSynchronize, cancellationToken);
        }

        private FolderNodeModel GetOrCreateRefFolderModel(DBRefFolderWrapper dbRefFolder, Dictionary<long, DBRefFolderWrapper> refFoldersDictionary)
        {
            // An existing model is returned unchanged, without reloading its images or favorites.
            _storage.FolderCache.TryGetValueByFirstKey(dbRefFolder.Id, out FolderNodeModel existing);
            if (existing == null)
            {
                // A negative ParentId yields null, so such records get no model here and are
                // skipped by AddAllRefFolders.
                if (dbRefFolder.ParentId < 0)
                {
                    return null;
                }

                var parent = GetParentRefFolder(dbRefFolder, refFoldersDictionary);
                // With a null parent, for example when the loop check above stops,
                // CreateNewFolderModel neither caches nor attaches the folder, but the model is
                // still returned and synchronised.
                existing = CreateNewFolderModel(dbRefFolder, parent);
                FavoriteShortcutsManager.TryAddToFavorites(existing);
                // The folder's images come from ImageCache by path id and are set synchronously
                // before directory accessibility is refreshed.
                SetFolderImagesFromDB(existing);
                existing.FolderPathModel.RefreshDirectoryAccessibility();
            }

            return existing;
        }

        /// <summary>
        /// Runs synchronization of file system data and catalog data for each folder from the given list as a task.
        /// </summary>
        /// <param name="folderModels">Folder models to check.</param>
        /// <param name="cancellationToken">Instance of <see cref="CancellationToken"/>.</param>
        protected virtual void StartSynchronizeCatalogAndFileSystemData(List<FolderNodeModel> folderModels, CancellationToken cancellationToken)
        {
            // Runs at low priority through the task manager; the method is virtual, so a subclass
            // can change how the sync is started.
            _taskManager.Schedule(
                () => SynchronizeCatalogAndFileSystemData(folderModels, cancellationToken),
                PriorityEnum.Low,
                SubPriorityEnum.Normal);
        }

        /// <summary>
        /// Synchronizes folders from file system and folders from catalog: adds files that exist in file system but not in catalog, removes files that don't exist in file system
        /// and exist in catalog.
        /// </summary>
        /// <param name="folderModels">Folders to check.</param>
        /// <param name="cancellationToken">Instance of <see cref="CancellationToken"/>.</param>
        protected void SynchronizeCatalogAndFileSystemData(List<FolderNodeModel> folderModels, CancellationToken cancellationToken)
        {
            // Folders are synchronised one after another with the token passed to each step, while
            // the final validation from RootFolder runs without cancellation.
            foreach (var folderModel in folderModels)
            {
                List<FileInfo> nonAddedData = GetValidatedNonAddedData(folderModel, cancellationToken);
                ImportManager.AddValidatedDataToFolder(folderModel, nonAddedData, cancellationToken);
            }

            RootFolder.ValidateAllNonExistingData(CancellationToken.None);
        }

        /// <summary>
        /// Gets files from folder model that are not presented in catalog in 2 steps:
        ///  1.Gets all sub directories, creates folders for all directories that are not presented in folder model
        ///  2.Gets all files from file system and filter them to remove all files that already presented in catalog
        /// </summary>
        /// <param name="folderModel">Parent folder model for file sterilization.</param>
        /// <param name="cancellationToken">Instance of <see cref="CancellationToken"/>.</param>
        /// <returns>Instance of <see cref="List{T}"/> with filtered files.</returns>
        public List<FileInfo> GetValidatedNonAddedData(FolderNodeModel folderModel, CancellationToken cancellationToken)
        {
            var filteredFiles = new List<FileInfo>();

            // A null folder or an empty path yields an empty list.
            if (string.IsNullOrEmpty(folderModel?.Path))
            {
                return filteredFiles;
            }

            var directoryInfo = new DirectoryInfo(folderModel.Path);

            // A directory missing from disk also yields an empty list, and no event is raised.
            if (directoryInfo.Exists)
            {
                List<FolderNodeModel> folderChildren = folderModel.Children.OfType<FolderNodeModel>().ToList();
                // Directory validation and the subfolder event happen only for available paths,
                // but the file scan below runs whenever the directory exists.
                if (_ignorePathsProvider.IsPathAvailable(directoryInfo.FullName))
                {
                    _ignorePathsProvider.ValidateDirectoryForSydalinCatalog(directoryInfo);
                    CreateAllNonAddedFolders?.Invoke(folderModel, folderChildren);
                }

                // Files the catalog already knows, including trashed ones, are collected by image
                // path so the scan can exclude them. Example: with a.jpg and b.jpg on disk and
                // a.jpg in the catalog, only b.jpg is returned, if BlackListManager lets it
                // through.
                HashSet<string> existingPaths = folderModel.
                                               Images.
                                               Union(folderModel.GetTrashedImages()).
                                               Select(x => x.GetImagePath()).
                                               ToHashSet();

                filteredFiles = NodeManagerHelper.GetFilteredFiles(folderModel.Path, BlackListManager, existingPaths, SearchOption.TopDirectoryOnly);
            }

            return filteredFiles;
        }

        private async Task InitRootCollectionAsync()
        {
            // Without a root collection in the DB, nothing is set on storage and nothing is
            // cached.
            DBFilterWrapper dbRootCollection = await _dbManager.GetRootCollectionAsync();

            if (dbRootCollection != null)
            {
                _storage.RootCollection = new CollectionNodeModel(dbRootCollection, null, this);
                _storage.CollectionCache.Add(_storage.RootCollection.Id, _storage.RootCollection);
            }
        }

        /// <inheritdoc/>
        public void StopLoadFolders()
        {
            // Cancels the folder loading and sync work holding the current token; the source is
            // not replaced here, so InitRootFolderAsync must install a new one for later loads.
            _cancellationTokenSource?.Cancel();
        }

        private void SetFolderImagesFromDB(FolderNodeModel refFolderModel)
        {
            var pathId = refFolderModel.DBFolder.PathId;
            // A folder with no cached images is left as it is; otherwise the async setter is
            // waited on, blocking the calling thread until it completes.
            _storage.ImageCache.TryGetImagesByPathId(pathId, out IList<IDAMImageModel> imageModels);
            if (imageModels.HasItems())
            {
                refFolderModel.SetImagesFromDBAsync(imageModels).Wait();
            }
        }

        /// <summary>
        /// Steps provided parent collection, creates models for its children and adds them to its parent and cache.
        /// </summary>
        /// <remarks>
        /// If user begins drag & drop of a CollectionNode to change its parent we should not update View in that case.
        /// </remarks>
        /// <param name="parentId">Parent id of <paramref name="childCollections"/>.</param>
        /// <param name="childCollections">Child collections of the collection with gotten id.</param>
        private void OnChildCollectionsGotten(long parentId, List<DBFilterWrapper> childCollections)
        {
            // Lists for a parent that is not in CollectionCache are ignored.
            _storage.CollectionCache.TryGetValue(parentId, out var parent);

            if (parent == null)
            {
                return;
            }

            CatalogNodeModel currentNode = null;
            var childCollectionModels = new List<CollectionNodeModel>();

            foreach (DBFilterWrapper childCollection in childCollections)
            {
                // Each child is cached, attached, added to favorites where that applies and given
                // its images synchronously before its own children are requested.
                var childCollectionModel = CreateNewCollectionModel(childCollection, parent);
                FavoriteShortcutsManager.TryAddToFavorites(childCollectionModel);
                SetCollectionImagesFromDB(childCollection, childCollectionModel);
                childCollectionModels.Add(childCollectionModel);

                // Has to be run asynchronously to not slow down the method that is run on the main thread
                _dbManager.GetChildCollectionsAsync(childCollectionModel);

                // A child whose extended id equals the saved selected node id is remembered; if
                // several match, the last one wins.
                if (childCollectionModel.ExtendedId == SettingsProvider.DAMSettings.SelectedNodeId)
                {
                    currentNode = childCollectionModel;
                }
            }

            // Notifying the parent and selecting the saved node run on the UI dispatcher and are
            // not awaited.
            _uiDispatcher.InvokeAsync(() =>
            {
                parent.InvokeChildrenAdded(childCollectionModels);

                if (currentNode != null)
                {
                    // The saved child is made current. This call is given false as its
                    // second argument.
                    NodeNavigator.SetCurrentNode(currentNode, false);
                }
            });
        }

        private CollectionNodeModel CreateNewCollectionModel(DBFilterWrapper collectionDTO, CollectionNodeModel parent)
        {
            var newCollection = new CollectionNodeModel(collectionDTO, parent, this);
            // Mirrors the model steps of CreateCollectionAsync without a DB insert: the model is
            // cached by id, then attached to its parent.
            _storage.CollectionCache.Add(newCollection.Id, newCollection);
            parent.AddChild(newCollection);
            return newCollection;
        }

        private void SetCollectionImagesFromDB(DBFilterWrapper collection, CollectionNodeModel collectionModel)
        {
            // The collection's images are read synchronously from the DB, turned into image models
            // by the images manager, and set on the node with a blocking wait.
            List<IDBImageWrapper> dbCollectionImages = _dbManager.GetCollectionImagesSync(collection);
            List<IDAMImageModel> imagesOfCollection = _imagesManager.GetImageModels(dbCollectionImages);
            collectionModel.SetImagesFromDBAsync(imagesOfCollection).Wait();
        }

        /// <summary>
        /// Gets node model of current folder.
        /// </summary>
        /// <returns>Selected ref folder model.</returns>
        public FolderNodeModel GetSelectedRefFolder()
        {
            return _storage.GetSelectedRefFolder();
        }

        /// <summary>
        /// Updates saved guid of selected image from settings.
        /// </summary>
        /// <param name="imageGuid">Selected image guid.</param>
        internal void SetImageGuidToSettings(string imageGuid)
        {
            SettingsProvider.DAMSettings.SelectedDocumentGuid = imageGuid;
        }

        /// <summary>
        /// Validates loaded from saved guid image.
        /// </summary>
        internal void ValidateCurrentViewModeFromSettings()
        {
            // If the saved document guid matches no cached image, the guid is cleared and the view
            // falls back to Filmstrip; a matching guid leaves the settings unchanged.
            var imageGuid = SettingsProvider.DAMSettings.SelectedDocumentGuid;
            _storage.ImageCache.TryGetImageModelByGuid(imageGuid, out IDAMImageModel imageModel);
            if (imageModel == null)
            {
                SettingsProvider.DAMSettings.SelectedDocumentGuid = string.Empty;
                SettingsProvider.DAMSettings.SelectedViewMode = ViewModesEnum.Filmstrip;
            }
        }

        private static bool GetIsSelectedFolderDeleted(FolderNodeModel nodeModel)
        {
            // The folder's generated id is compared with the saved selected node id, so the result
            // is true only for the folder saved as the selected node.
            var nodeModelId = NodeIdGenerator.GetId(nodeModel);
            var selectedNodeId = SettingsProvider.DAMSettings.SelectedNodeId;

            return nodeModelId.Equals(selectedNodeId);
        }

        /// <inheritdoc/>
        public IReadOnlyCollection<IDAMImageModel> GetAllImagesByFolderModel(FolderNodeModel folder)
        {
            // Images are gathered depth-first, the folder's own images by path id and then each
            // subfolder's, so 3 images here and 2 in a subfolder give 5. Children are read from a
            // safe copy, so the loop walks a snapshot of the list.
            List<IDAMImageModel> images = new List<IDAMImageModel>();
            _storage.ImageCache.TryGetImagesByPathId(folder.PathId, out IList<IDAMImageModel> currentImages);
            if (currentImages.HasItems())
            {
                images.AddRange(currentImages);
            }

            foreach (FolderNodeModel folderNode in folder.Children.GetSafeCopy().OfType<FolderNodeModel>())
            {
                images.AddRange(GetAllImagesByFolderModel(folderNode));
            }

            return images;
        }

        /// <summary>
        /// Gets root folder and all its descendants.
        /// </summary>
        /// <param name="depth">Depth of descendants tree.</param>
        /// <returns>List of found nodes, their parents and depth in tree.</returns>
        public List<(CatalogNodeModel node, int depth)> GetNodeWithChildrenForRoot(int depth)
        {
            // Depth counting starts at 1 for the root folder's direct children.
            return GetNodeWithChildren(_storage.RootFolder, depth, 1);
        }

        /// <summary>
        /// Recursively gets node and its neighbours.
        /// </summary>
        /// <param name="parent">Node which children should be searched.</param>
        /// <param name="leftDepth">Depth of the rest of the tree.</param>
        /// <param name="currentDepth">Current depth of the tree.</param>
        /// <returns>List of found nodes, their parents and depth in tree.</returns>
        private List<(CatalogNodeModel node, int depth)> GetNodeWithChildren(CatalogNodeModel parent, int leftDepth, int currentDepth)
        {
            var possibleParceableNodes = new List<(CatalogNodeModel node, int depth)>();
            // Each child is listed with currentDepth, and its own children are added only while
            // leftDepth is above 1. Example: depth 2 returns the root's children at depth 1 and
            // their children at depth 2, while depth 1 or less returns only the direct children.
            foreach (CatalogNodeModel node in parent.Children)
            {
                possibleParceableNodes.Add((node, currentDepth));
                if (leftDepth > 1)
                {
                    possibleParceableNodes.AddRange(GetNodeWithChildren(node, leftDepth - 1, currentDepth + 1));
                }
            }

            return possibleParceableNodes;
        }

        /// <inheritdoc/>
        public SmartFilterNodeModel GetSmartFilterModel(DefaultSmartFiltersEnum type)
        {
            // The default filter's id is computed from the enum value and looked up in
            // SmartFilterCache; a filter that is not yet cached gives null.
            int smartFilterId = SmartFilterNodeManager.GetDefaultSmartFilterId(type);
            _storage.SmartFilterCache.TryGetValue(smartFilterId, out var smartFilterNode);
            return smartFilterNode;
        }
    }
}
