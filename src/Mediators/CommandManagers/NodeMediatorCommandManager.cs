/*
 * Binds the DAM node commands to handlers that act on the catalog through DAMContainer's
 * NodeManager, Storage, FolderImporter and ImagesManager. These commands cover collections,
 * reference folders, subfolders, node selection, and jumping to an image's folder or calendar day.
 * The constructor rejects null dependencies through OrThrowIfNull, then Init takes the DAM
 * mediator from the CommandMediatorContainer singleton, keeps it in a field and registers each
 * handler. The can-execute checks mostly combine the same gates: search panel hidden, not in
 * tools, plugin or crop mode, and a non-empty multiselection or a selected folder. Five commands
 * get no can-execute function.
 */
using System.Collections.Generic;
using System.Linq;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using DBCoreWinWrapper;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Base;
using Common.Plugin;
using Sydalin.DAM.Core.Extensions;
using Sydalin.DAM.Core.Helpers;

namespace Sydalin.DAM.Core.Mediators.CommandManagers
{
    public class NodeMediatorCommandManager
    {
        #region Fields

        private readonly DAMContainer _container;
        private readonly Interfaces.Managers.IDAMPanelsVisibilityManager _panelsVisibilityManager;
        /// <summary>
        /// Assigned in Init rather than in the constructor, so it cannot be readonly; holds the DAM
        /// mediator whose NodeCommands are wired below.
        /// </summary>
        private IDAMCommandMediatorContainer _damMediatorContainer;

        #endregion //Fields


        #region Constructors

        public NodeMediatorCommandManager(
            DAMContainer container,
            Interfaces.Managers.IDAMPanelsVisibilityManager panelsVisibilityManager)
        {
            _container = container.OrThrowIfNull(nameof(container));
            _panelsVisibilityManager = panelsVisibilityManager.OrThrowIfNull(nameof(panelsVisibilityManager));
            Init();
        }

        #endregion //Constructors

        #region Private methods

        private void Init()
        {
            _damMediatorContainer = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
            // Most commands are assigned with =, which replaces any handler already set on the
            // shared command object.
            _damMediatorContainer.NodeCommands.CreateCollection.ActionExecute = CreateCollectionExecute;
            _damMediatorContainer.NodeCommands.CreateCollection.FunctionCanExecute = CreateCollectionCanExecute;

            _damMediatorContainer.NodeCommands.RemoveFromCollection.ActionExecute = RemoveFromCollectionExecute;

            _damMediatorContainer.NodeCommands.RemoveFromOpenedImages.ActionExecute = RemoveFromOpenedImagesExecute;
            _damMediatorContainer.NodeCommands.RemoveFromOpenedImages.FunctionCanExecute = RemoveFromOpenedCanExecute;

            _damMediatorContainer.NodeCommands.UpdateCollection.ActionExecute = UpdateCollectionExecute;

            _damMediatorContainer.NodeCommands.AddRefFolder.ActionExecute = AddRefFolderExecute;
            _damMediatorContainer.NodeCommands.AddRefFolder.FunctionCanExecute = AddRefFolderCanExecute;

            _damMediatorContainer.NodeCommands.AddRefFolderByPath.ActionExecute = AddRefFolderByPathExecute;

            _damMediatorContainer.NodeCommands.RemoveRefFolder.ActionExecute = RemoveRefFolderExecute;
            _damMediatorContainer.NodeCommands.RemoveRefFolder.FunctionCanExecute = RemoveRefFolderCanExecute;

            _damMediatorContainer.NodeCommands.LocateFolder.ActionExecute = LocateFolderExecute;

            _damMediatorContainer.NodeCommands.CreateSubFolder.ActionExecute = CreateSubFolderExecute;
            _damMediatorContainer.NodeCommands.CreateSubFolder.FunctionCanExecute = CreateSubFolderCanExecute;

            _damMediatorContainer.NodeCommands.DeleteSubfolderForever.ActionExecute = DeleteSubfolderForeverExecute;
            _damMediatorContainer.NodeCommands.DeleteSubfolderForever.FunctionCanExecute = DeleteSubfolderForeverCanExecute;

            _damMediatorContainer.NodeCommands.SelectNode.ActionExecute = SelectNodeExecute;

            // GoToFolder and GoToDayNode use +=, which adds these handlers to any already attached
            // instead of replacing them as = does.
            _damMediatorContainer.NodeCommands.GoToFolder.ActionExecute += GoToFolderExecute;
            _damMediatorContainer.NodeCommands.GoToFolder.FunctionCanExecute += GoToFolderCanExecute;

            _damMediatorContainer.NodeCommands.GoToDayNode.ActionExecute += GoToDayNodeExecute;
            _damMediatorContainer.NodeCommands.GoToDayNode.FunctionCanExecute += GoToDayNodeCanExecute;
        }

        private void CreateSubFolderExecute(FolderNodeModel parent)
        {
            _container.NodeManager.CreateSubfolder(parent);
        }

        private bool RemoveFromOpenedCanExecute()
        {
            // Enabled only while viewing the OpenedImages smart filter with at least one
            // multiselected image; a null storage or selection counts as empty.
            return _container.NodeManager.CurrentNode is SmartFilterNodeModel smartFilterNodeModel && 
                   smartFilterNodeModel.SmartFilterType == DefaultSmartFiltersEnum.OpenedImages &&
                   (_container.Storage?.MultiselectedModels?.Any() ?? false);
        }

        private bool AddRefFolderCanExecute()
        {
            return !IsSearchVisible()
                   && !NavigationManager.Instance.IsInToolsMode()
                   && !PluginManager.Instance.IsPluginMode;
        }

        #region Execute

        private void RemoveFromCollectionExecute(IEnumerable<IDAMImageModel> images)
        {
            // Unbinds the storage's current multiselection, and only when the current node is a
            // user collection; a null node or any other node type is left untouched.
            CatalogNodeModel currentNode = _container.NodeManager.CurrentNode;

            if (currentNode != null && 
                currentNode.NodeType == NodeTypeEnum.UserCollection)
            {
                List<IDAMImageModel> imagesForRemoving = _container.Storage.MultiselectedModels.ToList();
                currentNode.UnbindImagesFromNode(imagesForRemoving);
            }
        }

        private void RemoveFromOpenedImagesExecute(IEnumerable<IDAMImageModel> images)
        {
            // Splits the multiselection in two. Images inside some folder under the root only lose
            // their opened flag, while images outside every folder are removed from the catalog at
            // once and reported through RaiseImagesWithoutFolderRemoved. Example: with A in a
            // folder and B opened loose, A is marked not opened and B is removed.
            FolderNodeModel rootFolder = _container.NodeManager.RootFolder;
            List<IDAMImageModel> multiselectedImages = _container.Storage.MultiselectedModels.ToList();
            List<IDAMImageModel> imagesWithoutFolders = new List<IDAMImageModel>();

            foreach (IDAMImageModel image in multiselectedImages)
            {
                if (SearchModelHelper.IsImageBelongsToAnyFolder(rootFolder, image))
                {
                    image.SetOpened(false, true);
                }
                else
                {
                    imagesWithoutFolders.Add(image);
                }
            }

            // Runs even when no image fell outside the folders, so the removal and the event are
            // both called with an empty list.
            _container.ImagesManager.RemoveImagesFromCatalogImmediately(imagesWithoutFolders);
            _container.NodeManager.RaiseImagesWithoutFolderRemoved(imagesWithoutFolders);
        }

        private void UpdateCollectionExecute(DBFilterWrapper filterWrapper)
        {
            _container.NodeManager.UpdateCollection(filterWrapper);
        }

        private void CreateCollectionExecute(CreateCollectionParameters parameters)
        {
            // A null argument falls back to the current multiselection with no parent; the
            // resulting task is handed to DontAwait instead of being awaited.
            parameters = parameters ?? CreateDefaultParameters();
            _container.NodeManager.CreateCollectionAsync(parameters?.Parent, parameters?.Images).DontAwait();
        }

        private CreateCollectionParameters CreateDefaultParameters()
        {
            // Can be null when the storage has no multiselection list; the null is passed on as
            // the image list.
            List<IDAMImageModel> images = _container.Storage.MultiselectedModels?.ToList();
            return new CreateCollectionParameters(null, images);
        }

        private void AddRefFolderExecute(FolderNodeModel parent)
        {
            // Without a parent argument, the dialog adds the new folder under the storage's root
            // folder.
            FolderNodeModel folderNodeModel = parent ?? _container.Storage.RootFolder;
            _container.FolderImporter.AddNewFolderWithDialog(folderNodeModel);
        }

        private void AddRefFolderByPathExecute(string path)
        {
            // Folders added by path always go directly under the root folder.
            RootFolderNodeModel parent =  _container.Storage.RootFolder;
            _container.FolderImporter.AddNewRefFolder(path, parent);
        }

        private bool RemoveRefFolderCanExecute()
        {
            // Only a reference folder directly under the root can be removed, and only with search
            // hidden and outside crop mode; == true makes a null selection count as false.
            return _container.NodeManager.GetSelectedRefFolder()?.IsParentRoot == true
                   && !IsSearchVisible()
                   && NavigationManager.Instance.IsNotCropMode();
        }

        private void RemoveRefFolderExecute()
        {
            var selectedFolder =  _container.NodeManager.GetSelectedRefFolder();
            _container.NodeManager.RemoveFolderFromCatalogWithDialog(selectedFolder);
        }

        private void LocateFolderExecute(FolderNodeModel folderModel)
        {
            _container.FolderImporter.LocateFolderWithDialog(folderModel);
        }

        #endregion //Execute

        #region Can Execute

        private bool CreateCollectionCanExecute()
        {
            // Example: with two images selected in an ordinary folder, search hidden and neither
            // tools nor plugin mode active, this returns true; in Trash or with nothing selected
            // it returns false.
            return !_container.NodeManager.NodeNavigator.IsCurrentNodeTrash &&
                   (_container.Storage?.MultiselectedModels?.Any() ?? false) && 
                   !IsSearchVisible() &&
                   !NavigationManager.Instance.IsInToolsMode() &&
                   !PluginManager.Instance.IsPluginMode;
        }

        private bool CreateSubFolderCanExecute()
        {
            return !IsSearchVisible() && 
                   _container.NodeManager.NodeNavigator.IsFolderSelected &&
                   NavigationManager.Instance.IsNotCropMode();
        }

        #endregion //Can Execute

        private void SelectNodeExecute(CatalogNodeModel nodeModel)
        {
            // A null node is ignored rather than passed to the navigator.
            if (nodeModel != null)
            {
                _container.NodeManager.NodeNavigator.SetCurrentNode(nodeModel, false);
            }
        }

        private bool DeleteSubfolderForeverCanExecute()
        {
            FolderNodeModel folder = _container.NodeManager.GetSelectedRefFolder();
            // Unlike removal, deletion is allowed for any selected reference folder, not only one
            // directly under the root.
            return !IsSearchVisible() && folder != null && NavigationManager.Instance.IsNotCropMode();
        }

        private void DeleteSubfolderForeverExecute(FolderNodeModel folder)
        {
            // The command argument takes priority and the selected folder is the fallback; with
            // neither, the call does nothing.
            FolderNodeModel folderForDelete = folder ?? _container.NodeManager.GetSelectedRefFolder();

            if (folderForDelete == null)
            {
                return;
            }

            folderForDelete.DeleteFolder();
        }

        private void GoToFolderExecute()
        {
            IDAMImageModel selectedImageModel = _container.Storage.SelectedModel;

            if (selectedImageModel != null && 
                NodeManagerHelper.TryGetDirectory(selectedImageModel.PathId, _container.Storage, out FolderNodeModel folderModel))
            {
                _container.NodeManager.NodeNavigator.SetCurrentNode(folderModel, false);
            }
        }

        private bool GoToFolderCanExecute()
        {
            var currentNode = _container.Storage.CurrentNode;
            // Disabled on calendar day nodes, on the opened-images node (compared by ExtendedId
            // rather than by reference) and while search is visible.
            return currentNode != null &&
                   !(currentNode is CalendarDayNodeModel) &&
                   currentNode.ExtendedId != _container.Storage.OpenedImagesNodeModel.ExtendedId &&
                   !IsSearchVisible();
        }

        private void GoToDayNodeExecute()
        {
            IDAMImageModel selectedImageModel = _container.Storage.SelectedModel;

            if (selectedImageModel != null)
            {
                // Looks up the calendar day node that holds the selected image under the
                // all-photos node, then navigates to it.
                CatalogNodeModel dayModel = _container.Storage.AllPhotosNodeModel.GetDayNodeForImage(selectedImageModel);
                _container.NodeManager.NodeNavigator.SetCurrentNode(dayModel, false);
            }
        }

        private bool GoToDayNodeCanExecute()
        {
            return !IsSearchVisible() && NavigationManager.Instance.IsNotCropMode();
        }

        /// <summary>
        /// Single accessor for the panel state that most of the can-execute checks combine.
        /// </summary>
        private bool IsSearchVisible()
        {
            return _panelsVisibilityManager.IsSearchVisible;
        }

        #endregion //Private methods
    }
}
