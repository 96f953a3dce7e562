/*
 * Opens images and Sydalin documents in the DAM and selects them in the gallery. It does this from
 * the open-files model, from explicit path lists, for a smart-object document, or for the tutorial
 * samples. Plain images go through the quick-edit import without a folder and then join the
 * opened-images node. Documents are unpacked one by one with a fresh cache manager and imported
 * with their history steps. Selecting the result and running the Open command is handed to the
 * task manager as a very-high-priority scheduled callback. It also decides whether the DAM edit
 * button may open an image and moves the opened images into the Develop panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Containers.Models;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.FileSystem;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Plugin;
using Sydalin.Core.Documents;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Interfaces.Tutorial;
using Sydalin.DAM.Core.Managers;
using Unity;

namespace Sydalin.DAM.Core.Models
{
    public class OpenImagesModel
    {
        private readonly INodeManager _nodeManager;
        private readonly GalleryManager _galleryManager;
        private readonly ILoadManager<ISydalinImageDocument> _loadManager;
        private readonly ITaskManager _taskManager;
        private readonly IDocumentManager _documentManager;
        private readonly Sydalin.DAM.Core.Interfaces.Managers.IDAMPanelsVisibilityManager _panelsVisibilityManager;
        private readonly Common.Infrastructure.Mediators.ICommonCommandMediatorContainer _container;
        private readonly IPathsProvider _pathsProvider;

        public OpenImagesModel(IPathsProvider pathsProvider,
            INodeManager nodeManager,
            GalleryManager galleryManager,
            ILoadManager<ISydalinImageDocument> loadManager,
            ITaskManager taskManager,
            IDocumentManager documentManager,
            IDAMPanelsVisibilityManager panelsVisibilityManager)
        {
            _nodeManager = nodeManager.OrThrowIfNull(nameof(nodeManager));
            _galleryManager = galleryManager.OrThrowIfNull(nameof(galleryManager));
            _loadManager = loadManager.OrThrowIfNull(nameof(loadManager));
            _taskManager = taskManager.OrThrowIfNull(nameof(taskManager));
            _documentManager = documentManager.OrThrowIfNull(nameof(documentManager));
            _panelsVisibilityManager = panelsVisibilityManager.OrThrowIfNull(nameof(panelsVisibilityManager));
            _pathsProvider = pathsProvider;
            // Taken from the process-wide mediator container rather than injected; it supplies the
            // files model and the Open command used below.
            _container = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
        }

        public async Task OpenImagesAsync()
        {
            var imagePaths = _container.FilesModel.OpenImagePaths;
            // The stored image paths are used only in image view and only when present. Otherwise
            // the selected document files are opened, and their full paths are then also passed to
            // the image overload when at least one exists.
            if (_container.FilesModel.IsImageView && imagePaths != null)
            {
                // ConfigureAwait(true) resumes on the captured context, so the gallery and command
                // calls that follow run where they began.
                await OpenImagesAsync(imagePaths).ConfigureAwait(true);
            }
            else
            {
                var selectedFiles = _container.FilesModel.OpenDocFiles;
                var openDocFiles = selectedFiles.Select(x => new FileInfo(x)).ToList();
                imagePaths = openDocFiles.Select(x => x.FullName).ToList();
                await OpenDocumentsAsync(openDocFiles).ConfigureAwait(true);
                if (imagePaths != null && imagePaths.Count > 0)
                {
                    await OpenImagesAsync(imagePaths).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Opens images using the specific imagePaths (not from the openFilesModel)
        /// </summary>
        /// <param name="imagePaths">The image paths</param>
        /// <returns>A task that completes when the images are opened</returns>
        public async Task OpenImagesAsync(List<string> imagePaths)
        {
            var addedImages = await _nodeManager.ImportForQuickEditsManager.AddImagesWithoutFolderAsync(imagePaths).ConfigureAwait(true);
            _nodeManager.NodeNavigator.AddModelsToOpenedImages(addedImages);
            var imageModel = addedImages.FirstOrDefault();
            // An empty import leaves the selection untouched. Otherwise the multiselection is
            // rebuilt from exactly the added images, the first one becomes the selected image, and
            // the Open action runs if one is set.
            if(imageModel !=null)
            {
                _galleryManager.ClearMultiselectedModels();
                foreach(var image in addedImages)
                {
                    image.RaiseImageMultiSelected();
                    _galleryManager.AddImageToMultiselectedCollection(image);
                }
                _galleryManager.SelectImage(imageModel);
                _container.FilesCommands.Open.ActionExecute?.Invoke();
            }
        }

        /// <summary>
        /// Copies the tutorial sample images, adds them without a folder and gives each the id of
        /// its scenario, which the tutorial node filters on.
        /// </summary>
        public async Task AddTutorialImagesAsync()
        {
            var scenarios = IOContainer.Instance.Resolve<ITutorialService>().CopyImagesToTutorialDirectory().ToList();
            var addedImages = await _nodeManager.ImportForQuickEditsManager
                .AddImagesWithoutFolderAsync(scenarios.Select(x => x.ImageFile).ToList()).ConfigureAwait(false);
            // Imported models are matched back to their scenarios by case-insensitive path
            // comparison. A scenario whose image was not returned gets no TutorialId.
            foreach (var scenario in scenarios)
            {
                var imageModel = addedImages.FirstOrDefault(x => string.Equals(x.GetImagePath(), scenario.ImageFile, StringComparison.OrdinalIgnoreCase));
                if (imageModel != null)
                {
                    imageModel.TutorialId = scenario.Id;
                }
            }
        }

        public async Task OpenImagesAsync(List<string> imagePaths, List<FileInfo> docs)
        {
            // Images are opened before documents, and the documents start only after the image
            // import and selection have finished.
            await OpenImagesAsync(imagePaths).ConfigureAwait(true);
            await OpenDocumentsAsync(docs).ConfigureAwait(false);
        }

        public async Task OpenSmartObjectDocumentAsync(string documentPath, string imagePath)
        {
            var previewCollection = IOContainer.Instance.Resolve<FiltersPreviewCollection>();
            var fileSystemApi = IOContainer.Instance.Resolve<IFileSystemApi>();

            var cacheManager = new DAMCacheManager(_pathsProvider, previewCollection, fileSystemApi);

            // A failed unpack ends the method with nothing imported or selected.
            var result = await _loadManager.UnpackDocumentAsync(documentPath, _documentManager, _taskManager,
                cacheManager, new SydalinDocumentInfoFactory()).ConfigureAwait(false);

            if (result.IsSuccess)
            {

                // The model is registered under the caller's imagePath, not a path from the unpack
                // result, and keeps the unpacked history and active step index along with the
                // source document's FileInfo.
                var imageModel = await _nodeManager.ImportForQuickEditsManager.AddImageWithoutFolderAsync(imagePath,
                        result.HistorySteps, result.ActiveHistoryStepIndex, new FileInfo(documentPath))
                    .ConfigureAwait(false);


                void NavigateToCurrentImage()
                {

                    _galleryManager.SelectImage(imageModel);
                    _container.FilesCommands.Open.Execute();
                }

                // Because the awaits above use ConfigureAwait(false), selection and the Open
                // command are scheduled through the task manager instead of running inline.
                await _taskManager.ScheduleAsync(NavigateToCurrentImage, PriorityEnum.VERY_HIGH,
                        SubPriorityEnum.VERY_HIGH_4)
                    .ConfigureAwait(false);
            }
        }

        private async Task OpenDocumentsAsync(IEnumerable<FileInfo> documents)
        {
            // Captured by every scheduled callback in the loop, so only the first callback that
            // runs selects its image and executes Open. The later ones only clean up.
            var isSelected = false;

            var previewCollection = IOContainer.Instance.Resolve<FiltersPreviewCollection>();
            var fileSystemApi = IOContainer.Instance.Resolve<IFileSystemApi>();
            foreach (var documentFileInfo in documents)
            {
                // Each document gets its own cache manager, so each callback removes only the
                // temporary files of its own document.
                var cacheManager = new DAMCacheManager(_pathsProvider, previewCollection, fileSystemApi);
                // Documents are unpacked sequentially. A document whose unpack fails is skipped
                // without affecting the others.
                var parseResult = await _loadManager.UnpackDocumentAsync(documentFileInfo.FullName, _documentManager,
                    _taskManager,
                    cacheManager, new SydalinDocumentInfoFactory()).ConfigureAwait(false);

                if (parseResult.IsSuccess)
                {
                    var imagePath = parseResult.ImagePath;
                    var imageModel = await _nodeManager.ImportForQuickEditsManager.AddImageWithoutFolderAsync(imagePath,
                        parseResult.HistorySteps, parseResult.ActiveHistoryStepIndex, documentFileInfo).ConfigureAwait(false);

                    void NavigateToCurrentImage()
                    {

                        // Temporary files are removed when the callback runs, which is after the
                        // image model has been created from the unpack result.
                        parseResult.CacheManager.RemoveTempFiles();
                        
                        if (!isSelected)
                        {
                            _galleryManager.SelectImage(imageModel);
                            _container.FilesCommands.Open.ActionExecute.Invoke();
                            isSelected = true;
                        }

                    }
                
                    await _taskManager.ScheduleAsync(NavigateToCurrentImage, PriorityEnum.VERY_HIGH,
                        SubPriorityEnum.VERY_HIGH_4).ConfigureAwait(false);
                }
            }
        }

        #region Workspace (Edit button in DAM)

        /// <summary>
        /// Returns false in the image viewer, Edit, Edit_Plugin, Develop workspace or Develop
        /// modules. It also returns false while search is visible or the DAM runs in plug-in mode.
        /// Each condition alone is enough.
        /// </summary>
        public bool CanOpenImage()
        {
            bool result = true;

            // Check that current module isn't 'Image viewer', 'Edit' or 'Develop'
            var currentLightroomModule = Common.Infrastructure.Logics.NavigationManager.Instance.GetCurrentModule();
            if (currentLightroomModule == NavigationToViewEnum.ImageViewer || currentLightroomModule == NavigationToViewEnum.Edit ||
                currentLightroomModule == NavigationToViewEnum.Edit_Plugin || currentLightroomModule == NavigationToViewEnum.Develop_Worksapce ||
                currentLightroomModule == NavigationToViewEnum.Develop)
            {
                result = false;
            }

            // Check that search isn't visible
            result &= !_panelsVisibilityManager.IsSearchVisible;

            // Check that DAM isn't in Plug-In mode
            result &= !PluginHelper.Instance.IsPluginMode;

            return result;
        }

        public void NavigateToDevelop()
        {
            // The opened images become the current node before the navigation event is published.
            _nodeManager.NodeNavigator.SetOpenedImagesAsCurrentNode();
            EventContainer.EventInstance.EventAggregator
                .GetEvent<NavigationToModuleRightPanelEvent>()
                .Publish(NavigationToViewRightPanelEnum.Develop);
        }
        #endregion
    }
}
