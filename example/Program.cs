/*
 * Stands in for the photo editor that normally hosts the library: it starts the library against a
 * catalog folder and prints what it finds. Main makes its thread behave like the editor's UI
 * thread and keeps that thread's Dispatcher loop running until RunAsync finishes. RunAsync fills
 * the shared Unity container through Register and loads and migrates the settings. It then opens
 * the catalog, wires the events the host's views would handle, builds the node tree and main
 * content model, and restarts the file watcher. Register has to finish before the first Resolve.
 * Every registration is a singleton or a factory, so each later Resolve returns the same shared
 * instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Containers.Interfaces;
using Common.Core.Containers.Models;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Services;
using Common.Core.Utils;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.FileSystem;
using Common.Infrastructure.Interfaces.Image;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Migration;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Native.Helpers;
using Common.Plugin;
using Common.Settings;
using Common.Settings.Application;
using Common.Settings.Trace;
using Common.Web.Interfaces;
using Common.WebBrowser.Helpers;
using Prism.Events;
using Sydalin.Core.Interfaces;
using Sydalin.Core.Interfaces.Tutorial;
using Sydalin.Core.Managers;
using Sydalin.Core.Storages;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Interfaces.Tutorial;
using Sydalin.DAM.Core.Logics;
using Sydalin.DAM.Core.Logics.Models;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Migration;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Factories;
using Sydalin.DAM.Core.Models.Import;
using Sydalin.DAM.Core.Models.MainContent;
using Sydalin.DAM.Core.Models.Preview;
using Sydalin.DAM.Core.Providers;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Infrastructure.Interfaces;
using Unity;
using IPathsProvider = Common.Infrastructure.ApplicationEnvironment.IPathsProvider;

namespace Sydalin.DAM.Example
{
    /// <summary>
    /// The host's part: the photo editor that loads Sydalin.DAM.Core is not here, so this program
    /// registers what the editor registers, starts the library for the catalog folder given on the
    /// command line and reports what it did.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // Without an argument the catalog lives in "catalog" under the current directory, so
            // running from C:\work gives C:\work\catalog.
            var catalogFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "catalog");
            // Kept apart from the catalog folder, this folder under local application data is what
            // DAMPathsProvider receives in Register.
            var dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sydalin.DAM.Example");
            // As on the editor's UI thread: the start runs through this thread's Dispatcher, its
            // awaits come back here, and the Dispatcher loop, which ticks the library's timers,
            // runs until the start ends.
            SynchronizationContext.SetSynchronizationContext(new UIThreadContext());
            // PushFrame keeps the Dispatcher loop running until this frame's Continue is set to
            // false.
            var frame = new System.Windows.Threading.DispatcherFrame();
            // This stays null until the posted callback runs inside PushFrame. The frame cannot
            // end before the callback and the task finish, so run is set by the time GetResult
            // reads it.
            Task<int> run = null;
            // Posting instead of calling directly makes RunAsync start inside the Dispatcher loop,
            // with UIThreadContext already current, so each await resumes on this thread.
            SynchronizationContext.Current.Post(_ =>
            {
                run = RunAsync(catalogFolder, dataFolder);
                // This ends the frame whether RunAsync succeeds, faults or is cancelled. GetResult
                // below then returns the exit code or rethrows the original exception.
                run.GetAwaiter().OnCompleted(() => frame.Continue = false);
            }, null);
            // Main's thread is blocked here, running queued work and timer ticks, until the
            // continuation above sets Continue to false.
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            // GetResult rethrows a failure from RunAsync as the original exception, not wrapped in
            // an AggregateException.
            return run.GetAwaiter().GetResult();
        }

        /// <summary>
        /// The steps depend on their order. The container must be filled before anything is
        /// resolved, and settings are loaded before the catalog opens. View events are wired before
        /// nodes are built, and the main content model exists before the watcher restarts.
        /// </summary>
        private static async Task<int> RunAsync(string catalogFolder, string dataFolder)
        {
            var container = IOContainer.Instance;
            // Every Resolve in this method depends on this call having registered its type first.
            Register(container, dataFolder);
            // The library's command mediator is resolved here as a singleton. Register maps the
            // two command mediator interfaces to this same instance, so whoever resolves them sees
            // the object now held by CommandMediatorContainer.
            CommandMediatorContainer.Instance.Register(container.Resolve<DAMCommandMediatorContainer>());
            // This runs before the catalog opens, so the migrated settings are in place when
            // InitManagersAsync reads them.
            var settings = LoadSettings(container);
            Console.WriteLine($"Saved settings: last catalog {settings.LastCatalogPath}, {settings.CatalogsHistory.Count} recent catalogs");

            // Registered as a singleton, this is the same DAMContainer that any class injected
            // with it receives.
            var damContainer = container.Resolve<DAMContainer>();
            Console.WriteLine($"Opening the catalog in {catalogFolder}");
            // The path creator carries the command-line folder together with the paths, debug
            // settings and catalog dialog services.
            await damContainer.InitManagersAsync(new CatalogPathCreator(container.Resolve<IDAMPathsProvider>(),
                container.Resolve<IDebugSettingsProvider>(), container.Resolve<ICatalogDialog>(), catalogFolder));
            // This is read after the await, so it shows the catalog file path the provider holds
            // once initialization has finished.
            Console.WriteLine($"Catalog opened: {container.Resolve<IDAMCatalogPathsProvider>().CurrentCatalogFilePath}");
            // Wired before InitNodesAsync, so gallery events or current-node changes raised while
            // nodes are built are already handled.
            HandOnViewEvents(container);
            // Navigation requests published by any module reach the panels visibility manager
            // through the shared event aggregator.
            container.Resolve<IEventAggregator>().GetEvent<NavigationToModuleEvent>().Subscribe(container.Resolve<IDAMPanelsVisibilityManager>().OnNavigateToModule);

            await damContainer.NodeManager.InitNodesAsync();
            // Resolving the main content model injects its loader, open-images model and command
            // manager, which binds every command.
            container.Resolve<MainContentModel>();
            // The watcher is restarted only after the nodes exist and the commands are bound.
            damContainer.FileSystemWatcherEventsManager.Restart();

            // Only the node of each pair is used; the second item is discarded.
            foreach (var (node, _) in damContainer.NodeManager.GetNodeWithChildrenForRoot(0))
                Console.WriteLine($"{node.Name}: {node.GetImagesCount()} images");

            Console.WriteLine("Running; end the input to quit.");
            // Reading runs on a pool thread so that this thread stays free to pump the Dispatcher
            // and its timers. It returns when standard input ends, for example when piped input
            // runs out.
            await Task.Run(() => Console.In.ReadToEnd());
            // Dispose runs on the Dispatcher thread before the task completes. Only after that
            // does the frame end and Main return 0.
            damContainer.Dispose();
            return 0;
        }

        /// <summary>
        /// At start, before the catalog opens: reads the saved settings and migrates an older
        /// version's data.
        /// </summary>
        public static IDAMSettings LoadSettings(IUnityContainer container)
        {
            // As a registered singleton, the object loaded here is the same one every later
            // Resolve of IDAMSettings returns.
            var settings = container.Resolve<IDAMSettings>();
            settings.Load();
            // Migration runs after Load, so it works on the settings just read from disk.
            container.Resolve<IMigrator>().MigrateSettings();
            return settings;
        }

        /// <summary>
        /// What the host's gallery view hands on: the images the current node publishes go to the
        /// gallery manager, and the RAW+JPG display option reaches the current node's filter.
        /// </summary>
        public static void HandOnViewEvents(IUnityContainer container)
        {
            // Each subscription stays for the lifetime of the shared event aggregator and the
            // singletons it calls.
            var events = container.Resolve<IEventAggregator>();
            var gallery = container.Resolve<GalleryManager>();
            var nodes = container.Resolve<INodeManager>();
            var rawJpgPairs = container.Resolve<IRawJpgPairManager>();
            // Added images arrive as they are published and go straight to the gallery manager.
            events.GetEvent<DAMEvents.GalleryImagesAdded>().Subscribe(gallery.GalleryImagesUpdated);
            // Removals carry only the image list, so they are wrapped with Remove mode before the
            // same gallery method handles them.
            events.GetEvent<DAMEvents.GalleryImagesRemoved>().Subscribe(images => gallery.GalleryImagesUpdated(new ImagesUpdatedArgs(images, ImagesUpdateModeEnum.Remove)));
            // A node that becomes current gets the current RAW+JPG option at once. The ?. skips
            // the case where the current node becomes null.
            nodes.NodeNavigator.CurrentNodeChanged += node => node?.SetRawJpgFilterSettings(rawJpgPairs.RawJpgPairDisplayOption);
            // Together with the line above, this keeps the current node's filter matching the
            // option whichever of the two changes first.
            container.Resolve<IEventMediatorContainer>().GetEvents<RawJpgPairEventsGroup>().RawJpgPairDisplayOptionChanged.Subscribe(option => nodes.CurrentNode?.SetRawJpgFilterSettings(option));
        }

        /// <summary>
        /// Every interface and class the library resolves or injects, in one list: the library's
        /// own classes, and the host's stand-ins from stubs/ for the rest.
        /// </summary>
        public static void Register(IUnityContainer container, string dataFolder)
        {
            // One catalog paths object is created first because DAMPathsProvider takes it. It is
            // also registered itself, so both share the same instance.
            var catalogPaths = new DAMCatalogPathsProvider();
            var paths = new DAMPathsProvider(dataFolder, catalogPaths);

            // The host's services (stand-ins from stubs/).
            container.RegisterInstance<IDAMCatalogPathsProvider>(catalogPaths);
            // The same paths object is registered under both interfaces, so the library and common
            // code resolve one instance.
            container.RegisterInstance<IDAMPathsProvider>(paths);
            container.RegisterInstance<IPathsProvider>(paths);
            // Existing static instances are registered as they are, so the container hands out
            // those exact objects.
            container.RegisterInstance<IEventAggregator>(EventContainer.EventInstance.EventAggregator);
            container.RegisterInstance<INavigationManager>(NavigationManager.Instance);
            container.RegisterInstance<ICommonSettings>(CommonSettings.Instance);
            container.RegisterInstance<IPluginManager>(PluginManager.Instance);
            container.RegisterInstance<IPluginHelper>(PluginHelper.Instance);
            // The version comes from the assembly that contains DAMContainer.
            container.RegisterInstance<IRuntimeInfoProvider>(new RuntimeInfoProvider(typeof(DAMContainer).Assembly.GetName().Version));
            container.RegisterSingleton<IEventMediatorContainer, EventMediatorContainer>();
            // An InjectionConstructor with no arguments makes Unity use the parameterless
            // constructor.
            container.RegisterSingleton<ITaskManager, TaskManager>(new Unity.Injection.InjectionConstructor());
            container.RegisterSingleton<IDispatcher, CallingThreadDispatcher>();
            container.RegisterSingleton<IUIController, UIController>();
            container.RegisterSingleton<IRenderManager, RenderManager>();
            container.RegisterSingleton<IOperationManager, OperationManager>();
            container.RegisterSingleton<IApplicationInfo, ApplicationInfo>();
            container.RegisterSingleton<IFileSystemApi, FileSystemApi>();
            container.RegisterSingleton<IDialogCreator, DialogCreator>();
            container.RegisterSingleton<ICatalogDialog, CatalogDialog>();
            container.RegisterSingleton<IExifLoader, ExifLoader>();
            container.RegisterSingleton<IImageLoader, ImageLoader>();
            container.RegisterSingleton<IImageReaderWrapper, ImageReaderWrapper>();
            container.RegisterSingleton<IImageWriterWrapper, ImageWriterWrapper>();
            container.RegisterSingleton<IPreviewLoader, PreviewLoader>();
            container.RegisterSingleton<IPreviewImageFactory, PreviewImageFactory>();
            // The full name selects this ImageSizeCalculator class for the interface.
            container.RegisterSingleton<IImageSizeCalculator, Common.Core.Settings.ImageSizeCalculator>();
            container.RegisterSingleton<IResultFactory, ResultFactory>();
            container.RegisterSingleton<ILayersManager, LayersManager>();
            container.RegisterSingleton<IBrushService, BrushService>();
            container.RegisterSingleton<IFiltersInfo, FiltersInfo>();
            container.RegisterSingleton<IWorkspacesList, WorkspacesList>();
            container.RegisterSingleton<IFiltersGroupFactory, FiltersGroupFactory>();
            container.RegisterSingleton<IEffectParameterFactory, EffectParameterFactory>();
            container.RegisterSingleton<IHistoryStateLoader, HistoryStateLoader>();
            container.RegisterSingleton<IHistoryStepNamesProvider, HistoryStepNamesProvider>();
            container.RegisterSingleton<IWorkspacesManager, WorkspacesManager>();
            container.RegisterSingleton<IEraseSettings, EraseSettings>();
            container.RegisterSingleton<IDocumentManager, DocumentManager>();
            container.RegisterSingleton<IVideoFilesHelper, VideoFilesHelper>();
            container.RegisterSingleton<IAppSettings, AppSettings>();
            container.RegisterSingleton<FiltersPreviewCollection>();
            container.RegisterSingleton<SydalinStorage>();
            container.RegisterSingleton<SydalinLoadManager>();
            // The factory makes ILoadManager resolve to the SydalinLoadManager singleton, not to a
            // second instance.
            container.RegisterFactory<ILoadManager<ISydalinImageDocument>>(c => c.Resolve<SydalinLoadManager>());
            container.RegisterSingleton<IDebugSettingsProvider, DebugSettingsProvider>();
            container.RegisterSingleton<IArgumentsProvider, ArgumentsProvider>();
            container.RegisterSingleton<IPanelsVisibilitySettings, PanelsVisibilitySettings>();
            container.RegisterSingleton<DeviceNotificationListener>();
            container.RegisterSingleton<ICefHelper, CefHelper>();
            container.RegisterSingleton<IHintExecutor, HintExecutor>();
            container.RegisterSingleton<INavigationModel, NavigationModel>();
            container.RegisterSingleton<ISpecialWebHelper, SpecialWebHelper>();

            // The library's own classes.
            container.RegisterSingleton<IDAMStateSettings, DAMStateSettings>(new Unity.Injection.InjectionConstructor(typeof(IDAMPathsProvider)));
            container.RegisterSingleton<IDAMSettings, DAMSettings>();
            container.RegisterSingleton<DAMContainer>();
            container.RegisterSingleton<DAMStorage>();
            container.RegisterSingleton<DAMController>();
            container.RegisterSingleton<DBContext>();
            container.RegisterSingleton<PreviewContext>();
            container.RegisterSingleton<CatalogsHistoryManager>();
            container.RegisterSingleton<CatalogOperationsManager>();
            container.RegisterSingleton<IDBManager, DBManager>();
            container.RegisterSingleton<IBackupManager, BackupManager>();
            container.RegisterSingleton<IIgnorePathsProvider, IgnorePathsProvider>();
            container.RegisterSingleton<IFilePathsModel, FilesBlackListManager>();
            container.RegisterSingleton<IPathManager, PathManager>();
            container.RegisterSingleton<ICacheManager, DAMCacheManager>();
            container.RegisterSingleton<IPreviewMemoryCache, PreviewMemoryCache>();
            container.RegisterSingleton<IPreviewDiskCacheManager, PreviewDiskCacheManager>();
            container.RegisterSingleton<IPreviewGetter, PreviewGetter>();
            container.RegisterSingleton<PreviewManager>();
            // As with the load manager, the interface resolves to the one PreviewManager
            // singleton.
            container.RegisterFactory<IPreviewManager>(c => c.Resolve<PreviewManager>());
            container.RegisterSingleton<IStateUpdateModelFactory, StateUpdateModelFactory>();
            container.RegisterSingleton<AdjustmentManager>();
            container.RegisterSingleton<FileSystemManager>();
            container.RegisterSingleton<IImagesManager, ImagesManager>();
            container.RegisterSingleton<IImageModelToDocumentBridge, Sydalin.DAM.Core.Documents.ImageModelToDocumentBridge>();
            container.RegisterSingleton<ImportManager>();
            container.RegisterSingleton<ImportForQuickEditsManager>();
            container.RegisterSingleton<INodeManager, NodeManager>();
            container.RegisterSingleton<IFolderImporter, FolderImporter>();
            container.RegisterSingleton<FileSystemWatcherEventsManager>();
            container.RegisterSingleton<GalleryManager>();
            container.RegisterSingleton<IRawJpgPairManager, RawJpgPairManager>();
            container.RegisterSingleton<ISearchManager, SearchManager>();
            container.RegisterSingleton<ISmartFilterNameConverter, DAMSmartFilterNameConverter>();
            container.RegisterSingleton<IDAMPanelsVisibilityManager, DAMPanelsVisibilityManager>();
            container.RegisterSingleton<ICropSelector, CropSelector>();
            container.RegisterSingleton<DAMCommandMediatorContainer>();
            // Both command mediator interfaces return the one DAMCommandMediatorContainer that
            // RunAsync registers with CommandMediatorContainer.
            container.RegisterFactory<IDAMCommandMediatorContainer>(c => c.Resolve<DAMCommandMediatorContainer>());
            container.RegisterFactory<ICommonCommandMediatorContainer>(c => c.Resolve<DAMCommandMediatorContainer>());
            container.RegisterSingleton<IBindManager, BindManager>();
            container.RegisterSingleton<IImageImportingManager, ImageUpdatingManager>();
            container.RegisterSingleton<IVideoAttributesManager, VideoAttributesManager>();
            container.RegisterSingleton<IStateManager, StateManager>();
            container.RegisterSingleton<IAccountManager, AccountManager>();
            container.RegisterSingleton<ISurveyWebClient, SurveyWebClient>();
            container.RegisterSingleton<IMigrator, DAMMigrator>();
            // TutorialService is defined further down in this file.
            container.RegisterSingleton<ITutorialService, TutorialService>();
        }

        /// <summary>
        /// Posts to the Dispatcher of the thread that made it, as WPF's
        /// DispatcherSynchronizationContext does, which Mono's WindowsBase does not implement.
        /// </summary>
        private sealed class UIThreadContext : SynchronizationContext
        {
            /// <summary>
            /// Captured when the context is constructed, so Main's thread owns this Dispatcher.
            /// </summary>
            private readonly System.Windows.Threading.Dispatcher _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            /// <summary>
            /// Only Post is overridden: callbacks are queued at Normal priority and run when the
            /// Dispatcher loop reaches them.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => _dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, d, state);
        }
    }

    /// <summary>
    /// The host's main content model: its loader, open-images model and command manager are
    /// injected by the container.
    /// </summary>
    public class MainContentModel : BaseMainContentModel
    {
        /// <summary>
        /// Unity supplies every argument from the registrations in Register, and all of them go
        /// straight to the base model.
        /// </summary>
        public MainContentModel(DAMContainer container, IImageLoader imageLoader, IDAMPathsProvider pathsProvider,
            IPluginManager pluginManager, IPluginHelper pluginHelper, IArgumentsProvider argumentsProvider,
            IAppSettings appSettings, ICefHelper cefHelper, IHintExecutor hintExecutor,
            IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter)
            : base(container, imageLoader, pathsProvider, pluginManager, pluginHelper, argumentsProvider,
                appSettings, cefHelper, hintExecutor, applicationInfo, imageWriter)
        {
        }

        // Template collections and editor container files are the photo editor's own formats.
        protected override Task LoadSydalinContainerAsync(string containerPath) => Task.CompletedTask;

        /// <summary>
        /// Both loaders return a completed task, so asking for these formats does nothing.
        /// </summary>
        protected override Task LoadTemplateCollectionAsync(string templateCollectionPath) => Task.CompletedTask;
    }

    /// <summary>
    /// Plain stand-in for the host's tutorial service: no scenarios, never in tutorial mode. It
    /// implements the library's interface, so it is here and not in stubs/.
    /// </summary>
    public class TutorialService : ITutorialService
    {
        /// <summary>
        /// Because this is always false, the library never enters tutorial mode here.
        /// </summary>
        public bool IsTutorialMode => false;

        /// <summary>
        /// The empty accessors discard handlers, so ScenarioChanged is never raised.
        /// </summary>
        public event Action<IScenarioViewModel> ScenarioChanged { add { } remove { } }

        public void SetLoadedImage(IDAMImageModel imageModel, IImageDocument document)
        {
        }

        /// <summary>
        /// An empty sequence means that no scenario images are ever copied.
        /// </summary>
        public IEnumerable<IScenarioInfo> CopyImagesToTutorialDirectory() => Enumerable.Empty<IScenarioInfo>();
    }
}
