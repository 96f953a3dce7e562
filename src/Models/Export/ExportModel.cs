/*
 * Decides when export commands may run and carries them out. It can export to files through a
 * modal export dialog, hand the current document to an external plugin, or publish share requests.
 * The can-execute checks combine the current navigation module, the trash node, search visibility,
 * plugin mode and whether the selected images still exist. Export uses either one provider for the
 * open document, when that document matches the only selected image, or one provider per selected
 * image. The plugin path saves the document to an export folder and then publishes an export event
 * or sends a close-plugin task; if anything fails, it removes the saved document's folder.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.Core.Interfaces;
using Common.ExportDialog.Models;
using Common.ExportDialog.ViewModels;
using Common.ExportDialog.Views;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.ShareEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Threading;
using Common.Plugin;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Models.PluginParameters;
using Sydalin.DAM.Core.Pages.NavigationService.Pages;
using Sydalin.DAM.Infrastructure.Interfaces;
using Sydalin.DAM.Infrastructure.Interfaces.Managers;
using Sydalin.DAM.Infrastructure.Interfaces.Nodes.NodesTypes;
using Sydalin.Core.Documents;
using Prism.Events;
using Unity;
using IPathsProvider = Common.Infrastructure.ApplicationEnvironment.IPathsProvider;

#endregion

namespace Sydalin.DAM.Core.Models.Export
{
    public class ExportModel
    {
        #region Fields

        private readonly DAMContainer _container;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDAMPathsProvider _pathsProvider;
        private readonly IImageLoader _imageReader;
        private readonly ILayersManager _layersManager;
        private readonly IDAMPanelsVisibilityManager _panelsVisibilityManager;
        /// <summary>
        /// Taken from the global command mediator container in the constructor rather than
        /// injected.
        /// </summary>
        private readonly IDAMCommandMediatorContainer _damMediatorContainer;

        #endregion

        #region Constructor

        [InjectionConstructor]
        public ExportModel(
            DAMContainer container,
            IDAMPathsProvider pathsProvider,
            IImageLoader imageReader,
            ILayersManager layersManager,
            IDAMPanelsVisibilityManager panelsVisibilityManager,
            IEventAggregator eventAggregator)
        {
            // OrThrowIfNull rejects each missing dependency at construction; the event aggregator
            // is stored without that check.
            _container = container.OrThrowIfNull(nameof(container));
            _pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
            _imageReader = imageReader.OrThrowIfNull(nameof(imageReader));
            _layersManager = layersManager.OrThrowIfNull(nameof(layersManager));
            _panelsVisibilityManager = panelsVisibilityManager.OrThrowIfNull(nameof(panelsVisibilityManager));

            _damMediatorContainer = CommandMediatorContainer.Instance
                .GetMediator<IDAMCommandMediatorContainer>();
            _eventAggregator = eventAggregator;
        }

        #endregion

        #region Class interaction

        /// <summary>
        /// Returns false in trash, while search is visible, or in plugin mode. Otherwise it is true
        /// in the single-image and tag-editing views, isAllowedInGallery in the gallery, and false
        /// in any other module. A true result also needs every multiselected model to report that
        /// its image exists. Null storage or a null selection yields false, while an empty
        /// selection passes because All is true on an empty sequence.
        /// </summary>
        internal bool GetExportCanExecute(bool isAllowedInGallery)
        {
            var result = false;

            // The == true comparison treats a null container or node manager as not-trash instead
            // of throwing.
            if (_container?.NodeManager?.NodeNavigator.IsCurrentNodeTrash == true ||
                _panelsVisibilityManager.IsSearchVisible ||
                PluginHelper.Instance.IsPluginMode)
            {
                return result;
            }

            var currentModule = NavigationManager.Instance.GetCurrentModule();

            switch (currentModule)
            {
                case NavigationToViewEnum.NavigatedToSingleImage:
                case NavigationToViewEnum.EditTagsView:
                    result = true;
                    break;
                case NavigationToViewEnum.NavigatedToGallery:
                    result = isAllowedInGallery;
                    break;
            }

            if (result)
            {
                result = _container.Storage?.MultiselectedModels
                             ?.All(x => x.GetIsImageExist()) == true;
            }

            return result;
        }

        /// <summary>
        /// Unlike export, the gallery always qualifies and search visibility isn't checked; instead
        /// the single selected model, not the multiselection, must exist, and the current node must
        /// not be trash.
        /// </summary>
        internal bool GetExportToPluginCanExecute()
        {
            var result = false;

            if (PluginHelper.Instance.IsPluginMode)
            {
                return result;
            }

            var currentModule = NavigationManager.Instance.GetCurrentModule();

            switch (currentModule)
            {
                case NavigationToViewEnum.NavigatedToGallery:
                case NavigationToViewEnum.NavigatedToSingleImage:
                case NavigationToViewEnum.EditTagsView:
                    result = true;
                    break;
            }

            // The && short-circuits, so the node manager is only read when the module qualified.
            result = result &&
                     !_container.NodeManager.NodeNavigator.IsCurrentNodeTrash &&
                     _container.Storage?.SelectedModel?.GetIsImageExist() == true;

            return result;
        }

        /// <summary>
        /// Prefers one provider for the open document and adds one per multiselected image only
        /// when that provider is null. With neither, it returns before sending analytics and
        /// without showing the dialog.
        /// </summary>
        internal void Export()
        {
            var exportDialog = new ExportDialogView();
            var providers = new List<IExportInformationProvider>();

            var selectedImageModels = _container.GalleryManager.GetMultiselectedImageModels();

            var provider = GetExportInformationProvider();
            if (provider != null)
            {
                providers.Add(provider);
            }
            else if (selectedImageModels.Any())
            {
                foreach (var imageModel in selectedImageModels)
                {
                    var exportInformationProvider =
                        new DAMExportInformationProvider(imageModel, _imageReader, _pathsProvider);
                    providers.Add(exportInformationProvider);
                }
            }

            if (!providers.HasItems())
            {
                return;
            }

            // Sends the provider count: for example, 3 for three selected images in the gallery,
            // or 1 for the open document.
            Common.Web.Helpers.Analytics.SendAsync(AnalyticsEventsEnum.ExportToJpg, providers.Count());

            var callback = new ExportCallback(
                _container.Storage,
                _container.IgnorePathsProvider,
                _container.NodeManager.ImportManager);

            var exportViewModel = new ExportDialogViewModel(providers, callback);
            exportDialog.DataContext = exportViewModel;

            // ShowDialog blocks until the dialog closes, with the main window as its owner.
            exportDialog.Owner = Application.Current.MainWindow;
            exportDialog.ShowDialog();
        }

        /// <summary>
        /// In the gallery it only sets the scheduled flag and navigates to the single-image view,
        /// returning without exporting. It also just sets the flag when the loaded image isn't in a
        /// valid initial state yet.
        /// </summary>
        internal async Task ApplyPsPluginAsync()
        {
            if (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.NavigatedToGallery))
            {
                // If navigation can't run, the flag is not set, so it isn't left pending for a
                // view change that won't happen.
                if (!_damMediatorContainer.GalleryCommands.NavigateToSingleImageView.CanExecute())
                {
                    return;
                }

                PluginManager.Instance.IsExportToExtraPsPluginScheduled = true;
                _damMediatorContainer.GalleryCommands.NavigateToSingleImageView.Execute();

                return;
            }

            if (!_container.RenderManager.ImageState.GetImageLoadState().IsValidInitialState)
            {
                PluginManager.Instance.IsExportToExtraPsPluginScheduled = true;
                return;
            }

            // The provider is null when the gallery is current or the open document doesn't match
            // the selected model; then nothing is exported.
            var provider = GetExportToPluginInformationProvider();
            if (provider != null)
            {
                var exportModel = new ExtraPluginModel(provider);
                await exportModel.ExportToExtraPluginAsync();
            }
        }

        /// <summary>
        /// A provider is built only when CanExportDocument passes and exactly one image is
        /// multiselected. For example, two selected images give null even with a document open, so
        /// Export falls back to per-image providers. The file name comes from the storage's
        /// selected model, whose path CanExportDocument has just matched to the document.
        /// </summary>
        internal IExportInformationProvider GetExportInformationProvider()
        {
            IExportInformationProvider result = null;
            var selectedImageModels = _container.GalleryManager.GetMultiselectedImageModels();
            var currentDocument = _container.CurrentImageDocument;

            var isNeedToAddCurrentDocument =
                CanExportDocument(currentDocument) && selectedImageModels.Count() == 1;

            if (isNeedToAddCurrentDocument)
            {
                var selectedImageModelFilename = _container.Storage.SelectedModel.GetFileName();
                result = new DAMExportInformationProvider(
                    currentDocument,
                    _imageReader,
                    _pathsProvider,
                    _layersManager,
                    _eventAggregator,
                    selectedImageModelFilename);
            }

            return result;
        }

        /// <summary>
        /// Builds the same document provider as GetExportInformationProvider, but without requiring
        /// exactly one selected image.
        /// </summary>
        private IExportInformationProvider GetExportToPluginInformationProvider()
        {
            if (!CanExportDocument(_container.CurrentImageDocument))
            {
                return null;
            }

            var selectedImageModelFilename = _container.Storage.SelectedModel.GetFileName();
            var result = new DAMExportInformationProvider(
                _container.CurrentImageDocument,
                _imageReader,
                _pathsProvider,
                _layersManager,
                _eventAggregator,
                selectedImageModelFilename);

            return result;
        }

        /// <summary>
        /// Because this is async void, callers can't await it or see its exceptions, so every
        /// failure is caught and logged here.
        /// </summary>
        internal async void ExportToPlugin()
        {
            var documentPath = string.Empty;

            try
            {
                // The provider comes back from publishing the request event. The saved document's
                // path is kept so its folder can be removed if a later step fails.
                var image = _eventAggregator.GetEvent<GetExportableProviderEvent>().Publish();
                documentPath = await image.SaveDocumentAsync(DAMConstants.DocumentExportFolder);

                var pluginManager = PluginManager.Instance;
                var original = _container.CurrentImageDocument.ImagePath;
                // Camera raw originals go to the plugin as raw files; any other image goes as a
                // catalog image.
                var type = original.IsCameraRaw()
                    ? PluginInteractionTypeEnum.RawFile
                    : PluginInteractionTypeEnum.Catalog;

                var pluginTaskProvider = new ClosePluginTaskProvider(type)
                {
                    Source = documentPath,
                    Original = original,
                    Format = DocumentFormatEnum.Jpg.ToString()
                };

                // For raw files under the default template, the current connection is kept and the
                // metadata cleared. The plugin is then deselected, and its settings are rebuilt
                // from the kept connection before the connection data is read.
                if (type == PluginInteractionTypeEnum.RawFile &&
                    pluginManager.SelectedTemplate == pluginManager.DefaultTemplate)
                {
                    var memento = pluginManager.CurrentConnection;
                    pluginManager.ClearMetadata();
                    Plugin.DeselectPlugin();
                    pluginManager.ReinitializeSettings(memento);
                }

                var possibleData = pluginManager.GetDataOfCurrentConnection();
                // When the connection data reports success, its Item2 id goes into an export
                // event; otherwise the plugin is selected and the close task is sent directly.
                if (possibleData.Item1 == true)
                {
                    var parameter = new ExportToExtraPsPluginParameter
                    {
                        LocalId = possibleData.Item2.Id,
                        ReturnToPS = false,
                        ExplicitTriggerMode = true,
                        TriggerMode = (int) pluginManager.Mode,
                        ClosePluginTaskProvider = pluginTaskProvider
                    };

                    EventAggregator.Instance
                        .GetEvent<PluginEvents.ExportToPlugin>()
                        .Publish(new ExportToExtraPsPluginParameterPipe(parameter));
                }
                else
                {
                    Plugin.SelectPlugin();
                    // A null result from sending the task deselects the plugin again, undoing the
                    // selection just made.
                    if (pluginManager.SendClosePluginTask(pluginTaskProvider) == null)
                    {
                        Plugin.DeselectPlugin();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, $"Export to plugin is failed!{Environment.NewLine}{e}");

                // Only the folder that holds the saved document is removed, and only if saving
                // produced a path.
                if (!string.IsNullOrEmpty(documentPath))
                {
                    TryRemoveFolder(FileHelper.GetParentFolder(documentPath));
                }
            }
        }

        /// <summary>
        /// Deletes files one by one so a single locked file doesn't stop the rest, then deletes the
        /// folder recursively. Every exception is swallowed, so the caller's log entry is the only
        /// trace of a failure.
        /// </summary>
        private void TryRemoveFolder(string folderPath)
        {
            try
            {
                if (Directory.Exists(folderPath))
                {
                    foreach (var file in Directory.GetFiles(folderPath))
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch
                        {
                        }
                    }

                    Directory.Delete(folderPath, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Requires a document, a current module other than the gallery, and a selected model whose
        /// image path equals the document's path.
        /// </summary>
        private bool CanExportDocument(IImageDocument document)
        {
            return document != null &&
                   !NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.NavigatedToGallery) &&
                   CompareDocumentAndModelPaths(document, _container.Storage.SelectedModel);
        }

        private bool CompareDocumentAndModelPaths(IImageDocument document, IDAMImageModel imageModel)
        {
            return imageModel != null && imageModel.GetImagePath().Equals(document.ImagePath);
        }

        /// <summary>
        /// The share commands only publish their request events with true; this class does no
        /// further work for them.
        /// </summary>
        internal void Email() =>
            _eventAggregator.GetEvent<ShareByEmail>().Publish(true);

        internal void SmugMug() =>
            _eventAggregator.GetEvent<ShareToSmugMug>().Publish(true);

        internal void FiveHundredPxCommand() =>
            _eventAggregator.GetEvent<ShareTo500px>().Publish(true);

        #endregion
    }
}
