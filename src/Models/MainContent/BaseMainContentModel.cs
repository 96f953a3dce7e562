/*
 * Base for the main content models: it turns application-wide aggregator events into its own C#
 * events for the view and processes command-line arguments at startup. Init subscribes eleven
 * handlers, all on the UI thread. Load-state, history and selection changes collapse into the
 * parameterless ImageLoadStateChanged, and panel visibility changes are passed on with their flag.
 * Outside debug mode, load failures are forwarded only when the failing file resolves to a model.
 * Failure reporting for image processing is attached to the current document's processing manager
 * when a document is created or reloaded, and detached on unload or after a reported failure.
 * CheckAppArgsAsync routes arguments to a catalog, a template collection, a container or image
 * opening, in that order of precedence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Events;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Events.PanelsVisibility;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Settings;
using Common.Settings.Application;
using Common.Web.Helpers;
using Common.WebBrowser.Helpers;
using Sydalin.Core.Interfaces.Tutorial;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Documents;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Mediators.CommandManagers;
using Sydalin.DAM.Core.Utils;
using Sydalin.DAM.Infrastructure.Interfaces;
using Prism.Events;
using Unity;
using Common.Infrastructure;
using Common.Core.Containers.Interfaces;
using Common.Core.Models;

namespace Sydalin.DAM.Core.Models.MainContent
{
    public abstract class BaseMainContentModel
    {
        /// <summary>
        /// When true, each failure handler rethrows the propagated exception with its original
        /// stack trace through ExceptionDispatchInfo instead of logging and forwarding it.
        /// </summary>
        private bool _isDebug;
        private readonly DAMContainer _container;
        private readonly IPluginManager _pluginManager;
        private readonly IPluginHelper _pluginHelper;
        private readonly IArgumentsProvider _argumentsProvider;
        private readonly IDAMPathsProvider _pathsProvider;
        private readonly Common.Core.Containers.Interfaces.IAppSettings _appSettings;
        /// <summary>
        /// Serialises the lookup, detach, logging and dispose steps of
        /// RaiseImageProcessingOperationFailed against concurrent calls.
        /// </summary>
        private readonly object _syncRoot = new object();
        private readonly ActionUserModel _actionUserModel;

        #region Events

        /// <summary>
        /// Raised with no data for edit-mode, load-state, history-loaded and selection changes;
        /// listeners re-read IsPreviewLoadState and other state themselves.
        /// </summary>
        public event Action ImageLoadStateChanged;

        public event Action<bool> RightPanelVisibilityChanged;

        public event Action<bool> StripePanelVisibilityChanged;
        
        public event Action<bool> FiltersPanelVisibilityChanged;

        public event Action<bool> ImageAttributesPanelVisibilityChanged;
        
        public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> ImageProcessingOperationFailed;

        public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> ImageLoadFailed;

        public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> HistoryLoadFailed;

        #endregion

        #region Properties

        /// <summary>
        /// Unity fills [Dependency] properties after construction, so they are null inside the
        /// constructor and Init. Loader, OpenImagesModel and the rest are usable only from later
        /// calls.
        /// </summary>
        [Dependency] public DAMLoader Loader { get; set; }

        [Dependency]
        public ICommonSettings CommonSettings { get; set; }

        [Dependency]
        public OpenImagesModel OpenImagesModel { get; set; }

        [Dependency] public DAMMediatorCommandManager CommandManager { get; set; }

        protected IEventAggregator EventAggregator { get; }
        /// <summary>
        /// True while editing is disabled; set only by OnEditingEnabledChanged.
        /// </summary>
        public bool IsPreviewLoadState { get; private set; }

        #endregion

        #region Constructors

        protected BaseMainContentModel(DAMContainer container, IImageLoader imageLoader, IDAMPathsProvider pathsProvider,
            IPluginManager pluginManager,
            IPluginHelper pluginHelper,
            IArgumentsProvider argumentsProvider,
            IAppSettings appSettings,
            ICefHelper cefHelper,
            IHintExecutor hintExecutor,
            IApplicationInfo applicationInfo,
            IImageWriterWrapper imageWriter)
        {
            _container = container;
            _pluginManager = pluginManager;
            _pluginHelper = pluginHelper;
            _argumentsProvider = argumentsProvider;
            _pathsProvider = pathsProvider;
            _appSettings = appSettings;
            EventAggregator = EventContainer.EventInstance.EventAggregator;
            // The share model is owned by this instance and subscribes to its share events as soon
            // as it is created.
            _actionUserModel = new ActionUserModel(imageLoader, pathsProvider, _container, cefHelper, hintExecutor, applicationInfo, imageWriter);
            // Init subscribes handlers that read the fields, so every field is assigned before it
            // runs.
            Init();
        }

        #endregion

        #region Public Methods

        public bool RemoveLastStepAndReload(IDAMImageModel model)
        {
            var success = Loader.TryRemoveCurrentStateAndReload(model);

            // On success the failure handler is attached to the current document's processing
            // manager, restoring reporting that RaiseImageProcessingOperationFailed removes after
            // a failure. On failure nothing is attached.
            if (success)
            {
                var processingManager = _container?.CurrentImageDocument?.ProcessingManager;
                if (processingManager != null)
                {
                    processingManager.OperationFailed += RaiseImageProcessingOperationFailed;
                }
            }

            return success;
        }
        
        public bool RemoveAllImageHistoryAndReload(IDAMImageModel model)
        {
            var success = Loader.TryClearImageHistoryAndReload(model);

            // This path dereferences _container directly, so the container must be non-null here.
            if (success && _container.CurrentImageDocument is not null)
            {
                _container.CurrentImageDocument.ProcessingManager.OperationFailed +=RaiseImageProcessingOperationFailed;
            }

            return success;
        }

        public async Task CheckAppArgsAsync()
        {
            await CheckAppArgsAsync(_argumentsProvider.Args).FreeContext();
        }

        public async Task CheckAppArgsAsync(IReadOnlyCollection<string> arguments)
        {
            // Only the notification check comes from this new provider; the arguments themselves
            // come from the parameter.
            var argumentsProvider = new ArgumentsProvider();

            // An empty argument list or a launch from a system notification ends processing with
            // nothing opened.
            if (!arguments.Any() || argumentsProvider.IsLaunchFromSystemNotification())
            {
                return;
            }

            // Only the first argument's extension is checked, and the first match wins: a catalog
            // opens before template collections and containers are considered, and image opening
            // is reached only when none matches. Example: with C:\Shots\a.jpg first and a catalog
            // file second, all three checks miss and the arguments go to image opening.
            if (HasCatalogPathInArgs(arguments, out var catalogPath))
            {
                // Catalog opening runs through the UI dispatcher.
                await _container.UIDispatcher.InvokeAsync(async () =>
                {
                    await _container.CatalogOperationsManager.OpenCatalogAsync(catalogPath).KeepContext();
                }).KeepContext();
                return;
            }

            if (HasTemplateCollectionInArgs(arguments, out var templateCollectionPath))
            {
                await _container.UIDispatcher.InvokeAsync(async () =>
                {
                    await LoadTemplateCollectionAsync(templateCollectionPath).FreeContext();
                }).FreeContext();
                return;
            }

            if (HasSydalinContainerInArgs(arguments, out var containerPath))
            {
                await _container.UIDispatcher.InvokeAsync(async () =>
                {
                    await LoadSydalinContainerAsync(containerPath).FreeContext();
                }).FreeContext();

                return;
            }

            // Plugin initialisation, image opening and the TrialChanged publish happen only for
            // plain arguments; the three early returns skip all of them.
            _pluginManager.Initialize(arguments);

            await TryAddOpenedImages(arguments).KeepContext();
            // Published after the image opening task has completed.
            EventAggregator.GetEvent<TrialChanged>().Publish();
        }

        #endregion

        #region Public Abstract Methods

        /// <summary>
        /// Derived classes decide how a container or template collection file is loaded;
        /// CheckAppArgsAsync calls both through the UI dispatcher.
        /// </summary>
        protected abstract Task LoadSydalinContainerAsync(string containerPath);

        protected abstract Task LoadTemplateCollectionAsync(string templateCollectionPath);

        #endregion

        #region Private Methods

        private void Init()
        {
            // Every subscription delivers on the UI thread, so these handlers run there whatever
            // thread publishes.
            EventAggregator.GetEvent<NewDocumentCreated>().Subscribe(OnNewDocumentCreated, ThreadOption.UIThread);
            EventAggregator.GetEvent<DocumentUnloaded>().Subscribe(OnDocumentUnloaded, ThreadOption.UIThread);
            EventAggregator.GetEvent<RightPanelVisibilityChanged>()
                .Subscribe(OnRightPanelVisibilityChanged, ThreadOption.UIThread);
            EventAggregator.GetEvent<FilmStripVisibilityChanged>()
                .Subscribe(OnStripePanelVisibilityChanged, ThreadOption.UIThread);
            EventAggregator.GetEvent<ImageAttributesPanelVisibilityChanged>()
                .Subscribe(OnImageAttributesPanelVisibilityChanged, ThreadOption.UIThread);
            EventAggregator.GetEvent<DAMEvents.SelectedImageModelChanged>()
                .Subscribe(OnSelectedImageModelChanged, ThreadOption.UIThread);
            EventAggregator.GetEvent<EditingEnabledChanged>().Subscribe(OnEditingEnabledChanged, ThreadOption.UIThread);
            EventAggregator.GetEvent<ImageLoadStateChanged>()
                .Subscribe(OnImageLoadStateChanged, ThreadOption.UIThread);
            EventAggregator.GetEvent<HistoryEvents.HistoryLoaded>().Subscribe(OnHistoryLoaded, ThreadOption.UIThread);
            EventAggregator.GetEvent<DAMEvents.ImageLoadFailed>()
                .Subscribe(OnImageLoadFailed, ThreadOption.UIThread);
            EventAggregator.GetEvent<DAMEvents.HistoryLoadFailed>()
                .Subscribe(OnHistoryLoadFailed, ThreadOption.UIThread);
        }
        
        private void OnDocumentUnloaded()
        {
            // Detaches from the container's current document's processing manager, if there is
            // one, so it no longer calls back into this model.
            var procManager = _container.CurrentImageDocument?.ProcessingManager;
            if (procManager != null)
            {
                procManager.OperationFailed -= RaiseImageProcessingOperationFailed;
            }
        }

        private void OnNewDocumentCreated(IImageDocument document)
        {
            // Newly created documents get failure reporting attached here.
            var processingManager = document.ProcessingManager;
            if (processingManager != null)
            {
                processingManager.OperationFailed += RaiseImageProcessingOperationFailed;
            }
        }

        private void OnImageLoadFailed(IPropagateExceptionEventArgs<IDAMImageModel> args)
        {
            if (_isDebug)
            {
                if(args?.Exception != null)
                    ExceptionDispatchInfo.Capture(args.Exception).Throw();
            }
            else
            {
                // A failure is logged and forwarded only if TryGetSelectedImageModel returns a
                // model for the failing file name; otherwise it is dropped.
                if (null != _container.NodeManager.NodeNavigator.TryGetSelectedImageModel(args.FileName))
                {
                    LogPropagatedException(args.Exception, args.FileName);
                    ImageLoadFailed?.Invoke(args);
                }
            }
        }

        private void OnHistoryLoadFailed(IPropagateExceptionEventArgs<IDAMImageModel> args)
        {
            if (_isDebug)
            {
                if(args?.Exception != null)
                    ExceptionDispatchInfo.Capture(args.Exception).Throw();
            }
            else
            {
                // Same rule as OnImageLoadFailed, reported through HistoryLoadFailed.
                if (null != _container.NodeManager.NodeNavigator.TryGetSelectedImageModel(args.FileName))
                {
                    LogPropagatedException(args.Exception, args.FileName);
                    HistoryLoadFailed?.Invoke(args);
                }
            }
        }

        private void RaiseImageProcessingOperationFailed(IPropagateExceptionEventArgs<IDisposable> args)
        {
            if (_isDebug)
            {
                if (args?.Exception != null)
                    ExceptionDispatchInfo.Capture(args.Exception).Throw();
            }
            else
            {
                Action notify = null;
                lock (_syncRoot)
                {
                    // Lookup, detach, logging and disposal all happen together under _syncRoot.
                    var model = _container.NodeManager.NodeNavigator.TryGetSelectedImageModel(args.FileName);
                    if (model != null)
                    {
                        // After a reported failure the handler is removed from the current
                        // document, so later failures there are not reported until a reload or a
                        // new document attaches it again.
                        _container.CurrentImageDocument.ProcessingManager.OperationFailed -=
                            RaiseImageProcessingOperationFailed;
                        LogPropagatedException(args.Exception, args.FileName);
                        // The payload carried by the failure args is disposed before listeners are
                        // notified; listeners receive the image model instead.
                        args.Model.Dispose();
                        // The view is notified through a synchronous Invoke after the lock is
                        // released.
                        notify = () =>
                        {
                            ImageProcessingOperationFailed?.Invoke(new PropagateDAMImageExceptionEventArgs()
                            {
                                FileName = args.FileName,
                                Exception = args.Exception,
                                Model = model
                            });
                        };
                    }
                }

                if (notify != null)
                {
                    // Invoke blocks until the listeners have run on the UI thread; keeping it
                    // outside the lock means _syncRoot is not held during that wait.
                    _container.UIDispatcher.Invoke(notify);
                }
            }
        }

        private void OnEditingEnabledChanged(bool isEditEnabled)
        {
            // Preview state is the inverse of editing: disabled editing makes IsPreviewLoadState
            // true.
            IsPreviewLoadState = !isEditEnabled;
            ImageLoadStateChanged?.Invoke();
        }

        private void OnImageLoadStateChanged(ImageLoadState state)
        {
            ImageLoadStateChanged?.Invoke();
        }

        private void OnHistoryLoaded()
        {
            ImageLoadStateChanged?.Invoke();
        }

        private void OnSelectedImageModelChanged(SelectedImageChangedParameters parameters)
        {
            ImageLoadStateChanged?.Invoke();
        }
        
        private void OnRightPanelVisibilityChanged(bool isVisible)
        {
            RightPanelVisibilityChanged?.Invoke(isVisible);
        }

        private void OnStripePanelVisibilityChanged(bool isVisible)
        {
            StripePanelVisibilityChanged?.Invoke(isVisible);
        }

        private void OnImageAttributesPanelVisibilityChanged(bool isVisible)
        {
            ImageAttributesPanelVisibilityChanged?.Invoke(isVisible);
        }

        #region Other 

        public Task TryAddTutorialImagesAsync()
        {
            // Returns the tutorial-image task to the caller without awaiting it.
            return OpenImagesModel.AddTutorialImagesAsync();
        }

        private async Task TryAddOpenedImages(IReadOnlyCollection<string> args)
        {
            await OpenImagesAsync(args).FreeContext();
        }

        private async Task OpenImagesAsync(IReadOnlyCollection<string> args)
        {
            // Example: three arguments of which two pass the blacklist filter give a two-item
            // list, and the analytics event then records 2.
            var images = GetImagePathsFromArguments(args);

            // With no usable paths nothing is opened and no navigation happens.
            if (images.HasItems())
            {
                await OpenImagesModel.OpenImagesAsync(images).FreeContext();
                // Navigation to Develop happens only after the open task completes.
                OpenImagesModel.NavigateToDevelop();
                Analytics.Send(AnalyticsEventsEnum.StartCommandLine, images.Count);
            }
        }

        private bool HasCatalogPathInArgs(IReadOnlyCollection<string> args, out string catalogPath)
        {
            var path = args.FirstOrDefault();
            var extension = Path.GetExtension(path);

            // Path.GetExtension keeps the leading dot, and == is an ordinal, case-sensitive
            // comparison, so the provider's extension must match in exactly that form.
            if (extension == _pathsProvider.DefaultDbExtension)
            {
                catalogPath = path;
                return true;
            }

            // On a miss the out value is an empty string, not null.
            catalogPath = string.Empty;
            return false;
        }

        private bool HasTemplateCollectionInArgs(IReadOnlyCollection<string> args, out string templateCollectionPath)
        {
            var extension = _appSettings.TemplateCollectionExtension;
            return HasExtensionInArgs(args, extension, out templateCollectionPath);
        }

        private bool HasSydalinContainerInArgs(IReadOnlyCollection<string> args, out string path)
        {
            var extension = _appSettings.SydalinContainerExtension;
            return HasExtensionInArgs(args, extension, out path);
        }

        /// <summary>
        /// Shared by the template and container checks; like the catalog check, it looks only at
        /// the first argument.
        /// </summary>
        private static bool HasExtensionInArgs(IReadOnlyCollection<string> args, string extension, out string resultPath)
        {
            var path = args.FirstOrDefault();
            var actualExtension = Path.GetExtension(path);

            if (actualExtension == extension)
            {
                resultPath = path;
                return true;
            }

            resultPath = string.Empty;
            return false;
        }

        private List<string> GetImagePathsFromArguments(IReadOnlyCollection<string> args)
        {
            // Plugin mode applies a different filter to the same arguments.
            if (!_pluginHelper.IsPluginMode)
            {
                return _container.BlackListManager.GetFilteredImagePaths(args.ToArray());
            }

            return _container.BlackListManager.GetFilteredImagePathsForPlugin(args.ToArray());
        }

        /// <summary>
        /// Writes the exception's ToString, which holds its type, message and stack trace, as an
        /// error entry.
        /// </summary>
        private static void LogPropagatedException(Exception error, string fileName = null)
        {
            Log.Error($"{error}");
        }

        #endregion

        #endregion
    }
}
