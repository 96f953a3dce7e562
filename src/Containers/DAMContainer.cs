/*
 * Builds and wires the DAM services. The constructor stores injected dependencies,
 * InitManagersAsync resolves the managers from IOContainer in dependency order and opens the last
 * catalog, and CreateBlankDocument assembles the per-document managers and services around one
 * history service. Catalog switches are driven by DAMController events: OnCatalogChangingStarted
 * halts watching and folder loading, and OnCatalogChanged backs up, resets caches and settings,
 * reloads paths and nodes, then publishes DAMEvents.CatalogChanged. If the catalog path is empty,
 * or the catalog fails to open and cannot be restored from backup, the application ends through
 * ApplicationHelper.ForceExit.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Containers;
using Common.Core.Containers.Models;
using Common.Core.Enums;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Legacy;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Core.Models.Image;
using Common.Core.Processing;
using Common.Core.Services;
using Common.Files.Events;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.FileSystem;
using Common.Infrastructure.Logics;
using Sydalin.Core.Containers;
using Sydalin.Core.Documents;
using Sydalin.Core.Managers;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Import;
using Sydalin.DAM.Core.Services;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Infrastructure.Interfaces;
using Unity;

namespace Sydalin.DAM.Core.Containers
{
    public class DAMContainer : SydalinContainer, IDisposable
    {
        private readonly Helpers.CatalogHelper _catalogHelper;
        private readonly IFiltersInfo _filtersInfo;
        private readonly IWorkspacesList _workspacesList;
        private readonly IHistoryStateLoader _historyStateLoader;
        private readonly IEffectParameterFactory _effectParameterFactory;

        /// <summary>
        /// Unity uses this constructor. The base container receives the shared services, while the
        /// effect factory, catalog helper and render manager are kept here for later use.
        /// </summary>
        [InjectionConstructor]
        public DAMContainer(IUIController uiController,
            IDispatcher dispatcher,
            ITaskManager taskManager,
            IFiltersInfo filtersInfo,
            IWorkspacesList workspacesList,
            IHistoryStepNamesProvider stepNamesProvider,
            IRenderManager renderManager,
            Helpers.CatalogHelper catalogHelper,
            IHistoryStateLoader historyStateLoader,
            IEffectParameterFactory effectParameterFactory) : base(uiController, dispatcher, taskManager,
            filtersInfo, workspacesList, stepNamesProvider, historyStateLoader)
        {
            _historyStateLoader = historyStateLoader;
            _effectParameterFactory = effectParameterFactory;
            _workspacesList = workspacesList;
            _filtersInfo = filtersInfo;
            _catalogHelper = catalogHelper;
            RenderManager = renderManager;
        }

        /// <summary>
        /// Set by Unity through property injection after construction, so it is not yet set while
        /// the constructor runs.
        /// </summary>
        [Dependency]
        public IApplicationInfo ApplicationInfo { get; set; }

        /// <summary>
        /// These managers stay null until InitManagersAsync assigns them, which is why Dispose and
        /// the catalog handlers use null-conditional calls on several of them.
        /// </summary>
        public DAMController DAMController { get; private set; }
        public IDBManager DBManager { get; private set; }
        public IBackupManager BackupManager { get; private set; }
        public IImagesManager ImagesManager { get; private set; }
        public INodeManager NodeManager { get; private set; }
        public ISearchManager SearchManager { get; private set; }
        public GalleryManager GalleryManager { get; private set; }
        public IPreviewManager PreviewManager { get; private set; }
        public ICacheManager CacheManager { get; private set; }
        public AdjustmentManager AdjustmentManager { get; private set; }
        public AttributesManager AttributesManager { get; private set; }
        public IRawJpgPairManager RawJpgPairManager { get; private set; }
        public CatalogsHistoryManager CatalogsHistoryManager { get; private set; }
        public PreferredItemHeightManager PreferredItemHeightManager { get; private set; }
        public PreviewPredictionService PreviewPredictionService { get; private set; }
        public IFolderImporter FolderImporter { get; private set; }
        internal FileSystemManager FileSystemManager { get; private set; }
        public FileSystemWatcherEventsManager FileSystemWatcherEventsManager { get; private set; }
        internal IPathManager PathManager { get; private set; }
        public DAMStorage Storage { get; private set; }
        internal IIgnorePathsProvider IgnorePathsProvider { get; private set; }
        public IFilePathsModel BlackListManager { get; private set; }
        public CatalogOperationsManager CatalogOperationsManager { get; private set; }
        public ILostEditsManger LostEditsManger { get; private set; }
                
        /// <summary>
        /// Must run before the managers are used. The base InitManagers runs first, and DBManager
        /// and BackupManager are resolved before the catalog is opened because LoadInitialCatalog
        /// calls both. The catalog event handlers are attached before that step as well.
        /// </summary>
        public async Task InitManagersAsync(ICatalogPathCreator pathCreator)
        {
            InitManagers();

            OperationManager = IOContainer.Instance.Resolve<IOperationManager>();
            Storage = IOContainer.Instance.Resolve<DAMStorage>();
            DAMController = IOContainer.Instance.Resolve<DAMController>();
            DAMController.CatalogChanged += OnCatalogChanged;
            DAMController.CatalogChangingStarted += OnCatalogChangingStarted;
            DBManager = IOContainer.Instance.Resolve<IDBManager>();
            BackupManager = IOContainer.Instance.Resolve<IBackupManager>();

            // ConfigureAwait(true) resumes on the captured synchronization context, if any, so the
            // remaining resolutions run there after the catalog is loaded.
            await InitDBManagerAsync(pathCreator).ConfigureAwait(true);

            IgnorePathsProvider = IOContainer.Instance.Resolve<IIgnorePathsProvider>();
            BlackListManager = IOContainer.Instance.Resolve<IFilePathsModel>();
            PathManager = IOContainer.Instance.Resolve<IPathManager>();
            CacheManager = IOContainer.Instance.Resolve<ICacheManager>();
            PreviewManager = IOContainer.Instance.Resolve<IPreviewManager>();
            AdjustmentManager = IOContainer.Instance.Resolve<AdjustmentManager>();
            FileSystemManager = IOContainer.Instance.Resolve<FileSystemManager>();
            ImagesManager = IOContainer.Instance.Resolve<IImagesManager>();
            // Only needed to build LostEditsManger below.
            var exifLoader = IOContainer.Instance.Resolve<IExifLoader>();
            NodeManager= IOContainer.Instance.Resolve<INodeManager>();
            FolderImporter = IOContainer.Instance.Resolve<IFolderImporter>();
            FileSystemWatcherEventsManager = IOContainer.Instance.Resolve<FileSystemWatcherEventsManager>();
            GalleryManager = IOContainer.Instance.Resolve<GalleryManager>();
            RawJpgPairManager = IOContainer.Instance.Resolve<IRawJpgPairManager>();
            // Built directly rather than resolved, so it must come after Storage, NodeManager,
            // ImagesManager, FileSystemManager and RawJpgPairManager are set.
            AttributesManager = new AttributesManager(Storage, NodeManager, ImagesManager, TaskManager, FileSystemManager, RawJpgPairManager);
            LoadManager = IOContainer.Instance.Resolve<SydalinLoadManager>();
            CatalogsHistoryManager = IOContainer.Instance.Resolve<CatalogsHistoryManager>();
            PreferredItemHeightManager = new PreferredItemHeightManager(GalleryManager);
            PreviewPredictionService = new PreviewPredictionService(PreviewManager, GalleryManager, TaskManager);
            
            CatalogOperationsManager = IOContainer.Instance.Resolve<CatalogOperationsManager>();
            SearchManager = IOContainer.Instance.Resolve<ISearchManager>();
            
            // Placed last because it reads NodeManager.NodeNavigator and needs the exif loader,
            // folder importer and pair manager resolved above.
            LostEditsManger = new LostEditsManger(ImagesManager, Storage, FolderImporter, exifLoader, RawJpgPairManager, NodeManager.NodeNavigator);
        }
        
        private async Task InitDBManagerAsync(ICatalogPathCreator pathCreator)
        {
            // ConfigureAwait(false) lets LoadInitialCatalog continue without returning to the
            // caller's context.
            var initPath = await pathCreator.CreateAsync().ConfigureAwait(false);
            LoadInitialCatalog(initPath);
        }

        /// <summary>
        /// Opens the catalog together with the preview database whose path PreviewNameGenerator
        /// derives from the catalog path. If opening fails, a backup restore is tried, and the
        /// application exits when that fails too. If opening succeeds and reports a path, that path
        /// becomes LastCatalogPath and resources, backup storage and the catalog are backed up.
        /// </summary>
        private void LoadInitialCatalog(string lastCatalogFilePath)
        {
            if (!string.IsNullOrEmpty(lastCatalogFilePath))
            {
                string lastPreviewDBFilePath = PreviewNameGenerator.GetPreviewDbFilePath(lastCatalogFilePath);

                OpenCatalogResult res = DBManager.LoadInitialCatalog(lastCatalogFilePath, lastPreviewDBFilePath);

                if (res.IsCatalogOpened == false)
                {
                    var restored = BackupManager.TryRestoreCatalog(lastCatalogFilePath, lastPreviewDBFilePath);

                    if (!restored)
                        ApplicationHelper.ForceExit();
                }
                else if (!string.IsNullOrEmpty(res.CatalogPath))
                {
                    SettingsProvider.DAMSettings.LastCatalogPath = res.CatalogPath;

                    // The backup storage is updated with the catalog's folder before the catalog
                    // itself is backed up.
                    BackupManager.BackupResources();
                    BackupManager.UpdateBackupStorage(Path.GetDirectoryName(res.CatalogPath));
                    BackupManager.BackupCatalog(res.CatalogPath);
                }
                
                // Reached after both a successful open and a successful restore; the preview
                // cleanup is started without being awaited.
                ClearPreviewsIfNeeded();
            }
            else
            {
                // Without a catalog path there is nothing to open, so the application is forced to
                // exit.
                ApplicationHelper.ForceExit();
            }
        }

        /// <summary>
        /// This overload clears the render manager before the new document takes
        /// RenderManager.ImageState, and it passes the cancellation token to the document; the
        /// overload without a token skips the clear.
        /// </summary>
        public override ISydalinImageDocument CreateBlankDocument(string guid, CancellationToken cancellationToken)
        {
            RenderManager.ClearRender();
            var processingManager = new ProcessingManager(AppStorages.AppSettings.ProcessingSettings);
            var document = new SydalinImageDocument(guid, processingManager, new ImageStorage {ImageState = RenderManager.ImageState}, cancellationToken);
            return InitBlankDocument(document);
        }

        public override ISydalinImageDocument CreateBlankDocument(string guid)
        {
            var processingManager = new ProcessingManager(AppStorages.AppSettings.ProcessingSettings);
            var document = new SydalinImageDocument(guid, processingManager, new ImageStorage { ImageState = RenderManager.ImageState });
            return InitBlankDocument(document);
        }
        
        /// <summary>
        /// Attaches every per-document manager and service, and the order matters. HistoryManager
        /// is set before DAMHistoryService, which is then passed to the flip, filter, layer, mask,
        /// clone, erase, workspace and crop services. Each manager is assigned before the service
        /// that takes it.
        /// </summary>
        private ISydalinImageDocument InitBlankDocument(SydalinImageDocument document)
        {
            document.DocumentCleaned += OnDocumentCleaned;
            document.FlipRotateImageManager = new FlipRotateImageManager(document.ImageStorage, UIController);
            var procSettings = AppStorages.AppSettings.ProcessingSettings;
            // The layers manager, brush service, workspaces manager and erase settings come from
            // the container, while the other managers are constructed for this document.
            var layersManager = IOContainer.Instance.Resolve<ILayersManager>();
            var brushService = IOContainer.Instance.Resolve<IBrushService>();
            document.HistoryManager = new HistoryManager(UIController, _historyStateLoader);
            var pathsProvider = IOContainer.Instance.Resolve<IDAMPathsProvider>();
            var collection = IOContainer.Instance.Resolve<FiltersPreviewCollection>();
            var fileSystemApi = IOContainer.Instance.Resolve<IFileSystemApi>();
            document.CacheManager = new Managers.DAMCacheManager(pathsProvider, collection, fileSystemApi);
            document.LayersManager = layersManager;
            document.MoveManager = new MoveManager(document.ProcessingManager, RenderManager.ImageState);
            document.ExportManager = new ExportManager(document.ProcessingManager, document.ImageStorage, procSettings, document.NumberGeneratorService, _filtersInfo, _effectParameterFactory);
            document.MaskManager = new MaskManager(document.ProcessingManager, document.ImageStorage);
            document.CropManager = new CropManager(procSettings);
            document.CloneAndStampManager = new CloneAndStampManager(document.ProcessingManager, document.ImageStorage);
            var eraseSettings = IOContainer.Instance.Resolve<IEraseSettings>();
            document.EraseManager = new EraseManager(document.ProcessingManager, document.ImageStorage, document.NumberGeneratorService, eraseSettings);
            document.PickerManager = new PickerManager(procSettings);
            document.WorkspacesManager = IOContainer.Instance.Resolve<IWorkspacesManager>();
            // Receives DBManager, Storage and PreviewManager, so InitManagersAsync must have
            // completed before a document is created.
            document.HistoryService = new DAMHistoryService(document.HistoryManager, DBManager, Storage, document, PreviewManager, RenderManager, layersManager, brushService, ApplicationInfo);
            document.FlipRotateImageService = new FlipRotateImageService(document.HistoryService, layersManager, RenderManager, brushService, document.FlipRotateImageManager);
            document.FiltersService = new FiltersService(document.HistoryService, layersManager, HistoryStepNamesProvider);
            document.LayersService = new LayersService(document.HistoryService, layersManager);
            document.MasksService = new MasksService(document.HistoryService, document.MaskManager, layersManager);
            document.CloneAndStampService = new CloneAndStampService(document.HistoryService, document.CloneAndStampManager);
            document.EraseService = new EraseService(document.HistoryService, document.EraseManager, layersManager);
            document.PickerService = new PickerService(document.PickerManager, layersManager);
            document.WorkspacesService = new WorkspacesService(UIDispatcher, document.HistoryService, layersManager, document.WorkspacesManager, _workspacesList);
            document.CropService = new CropService(document.HistoryService, document.CropManager);
            document.DocumentInfo = new SydalinDocumentInfo();
            document.SerializeSpecific = new SydalinSerializeSpecific(document);
            return document;
        }
        
        /// <summary>
        /// Stops or disposes only services that exist; the null checks cover a container disposed
        /// before InitManagersAsync assigned them.
        /// </summary>
        public void Dispose()
        {
            DBManager?.Dispose();
            TaskManager?.Stop();
            BlackListManager?.Dispose();
            FileSystemWatcherEventsManager?.Stop();
        }

        /// <summary>
        /// Stops file watching and folder loading before the catalog is swapped, so neither keeps
        /// working against the catalog being closed.
        /// </summary>
        private void OnCatalogChangingStarted()
        {
            FileSystemWatcherEventsManager?.Stop();
            NodeManager?.StopLoadFolders();
        }

        /// <summary>
        /// Backups, watcher, task manager and caches are reset first. The selected node and
        /// document ids are then cleared along with the previous catalog's state. Volumes, paths
        /// and nodes are reloaded in that order, and the node load is waited on so navigation and
        /// the CatalogChanged event follow it.
        /// </summary>
        private void OnCatalogChanged(string catalogFilePath)
        {
            BackupManager.BackupResources();
            BackupManager.UpdateBackupStorage(Path.GetDirectoryName(catalogFilePath));
            FileSystemWatcherEventsManager?.Restart();
            TaskManager.Restart();
            CacheManager.Init();
            IgnorePathsProvider.UpdateIgnorePathsByCatalogPath(catalogFilePath);
            Storage?.ClearCache();
            ClearPreviewsIfNeeded();

            SettingsProvider.DAMSettings.LastCatalogPath = catalogFilePath;
            SettingsProvider.DAMSettings.SelectedNodeId = string.Empty;
            SettingsProvider.DAMSettings.SelectedDocumentGuid = string.Empty;

            PathManager?.InitVolumesFromDB();
            PathManager?.InitPathsFromDB();
            // Wait blocks the calling thread until the nodes are initialised; an exception from
            // the task surfaces here wrapped in an AggregateException.
            NodeManager?.InitNodesAsync().Wait();

            NavigateToGalleryIfNeed();
            // Published last, so subscribers observe a catalog that is already reloaded.
            EventContainer.EventInstance.EventAggregator.GetEvent<DAMEvents.CatalogChanged>().Publish(catalogFilePath);
        }

        /// <summary>
        /// During onboarding the current view is kept; otherwise the gallery module is shown.
        /// </summary>
        private static void NavigateToGalleryIfNeed()
        {
            if (NavigationManager.Instance.IsOnboardingMode() == false)
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Gallery);
        }

        private void ClearPreviewsIfNeeded()
        {
            // DontAwait starts the cleanup without waiting, so callers continue while previews may
            // still be removed.
            IOContainer.Instance.Resolve<IPreviewDiskCacheManager>().CleanAllPreviewsIfSecondaryDBIsEmpty().DontAwait();
        }
    }
}
