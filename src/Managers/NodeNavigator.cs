/*
 * Tracks and changes the catalog node selected in DAMStorage and keeps the persisted selection in
 * step. Every change made here goes through SetCurrentNode. That method updates storage, clears
 * low-priority tasks, raises CurrentNodeChanged, saves the node id to settings and may switch to
 * the gallery. SetCurrentNodeFromSettings searches the node trees for the saved id. While the All
 * Photos and Opened Images nodes are not yet loaded, their setters fall back to saving a default
 * id.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Models.Nodes.SmartFilters;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Core.Storages;
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Sydalin.DAM.Core.Managers
{
    public class NodeNavigator : INodeNavigator
    {
        public event Action<CatalogNodeModel> CurrentNodeChanged;

        public bool IsAllPhotosSelected => _storage.CurrentNode is AllPhotosNodeModel;
        public bool IsAlbumSelected => _storage.CurrentNode?.NodeType == NodeTypeEnum.Album;
        public bool IsSmartFilterSelected => _storage.CurrentNode?.NodeType == NodeTypeEnum.SmartFilter;
        public bool IsFolderSelected => _storage.CurrentNode?.NodeType == NodeTypeEnum.Folder;
        /// <summary>
        /// False whenever the current node is missing or is not a SmartFilterNodeModel.
        /// </summary>
        public bool IsCurrentNodeTrash => (_storage.CurrentNode as SmartFilterNodeModel)?.IsTrash ?? false;
        public bool IsCurrentNodeLostEdits => _storage.CurrentNode is LostEditsNodeModel;

        private readonly DAMStorage          _storage;
        private readonly IEventAggregator    _eventAggregator;
        private readonly ITaskManager        _taskManager;
        private readonly IImagesManager      _imagesManager;

        internal NodeNavigator(DAMStorage storage, ITaskManager taskManager, IImagesManager imagesManager, IEventAggregator eventAggregator)
        {
            _storage = storage.OrThrowIfNull(nameof(storage));
            _taskManager = taskManager.OrThrowIfNull(nameof(taskManager));
            _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));

            _eventAggregator = eventAggregator;
        }

        public void SetAllPhotosAsCurrentNode()
        {
            // When the node is not loaded, only its id is stored, so a later
            // SetCurrentNodeFromSettings call can select it.
            if (_storage.AllPhotosNodeModel != null)
                SetCurrentNode(_storage.AllPhotosNodeModel);
            else
                SaveSelectedNodeToSettings(
                    SmartFilterNodeModel.GetSmartFilterExtendedId(DefaultSmartFiltersEnum.AllPhotos));
        }

        public void SetOpenedImagesAsCurrentNode()
        {
            if (_storage.OpenedImagesNodeModel != null)
                SetCurrentNode(_storage.OpenedImagesNodeModel);
            else
                SaveSelectedNodeToSettings(
                    SmartFilterNodeModel.GetSmartFilterExtendedId(DefaultSmartFiltersEnum.OpenedImages));
        }

        public void SetCurrentNodeFromSettings()
        {
            var selectedNodeId = SettingsProvider.DAMSettings.SelectedNodeId;

            // Searches favorites, then collections, then folders, stopping at the first tree that
            // contains the id; with no match, All Photos is selected.
            if (!SelectNodeFromSettings(selectedNodeId, _storage.RootFavoritesNode) &&
                !SelectNodeFromSettings(selectedNodeId, _storage.RootCollection) &&
                !SelectNodeFromSettings(selectedNodeId, _storage.RootFolder))
            {
                SetAllPhotosAsCurrentNode();
            }
        }

        /// <summary>
        /// Runs a depth-first, pre-order search: the node itself is checked before its children,
        /// and the first match is selected and ends the search. Each node passed must be non-null,
        /// because its ExtendedId is read directly.
        /// </summary>
        private bool SelectNodeFromSettings(string selectedNodeId, CatalogNodeModel nodeModel)
        {
            var result = false;

            if (nodeModel.ExtendedId == selectedNodeId)
            {
                SetCurrentNode(nodeModel);
                result = true;
            }
            else
            {
                for (var i = 0; i < nodeModel.Children.Count; ++i)
                {
                    if (SelectNodeFromSettings(selectedNodeId, nodeModel.Children[i]))
                    {
                        result = true;

                        break;
                    }
                }
            }

            return result;
        }

        public void SetCurrentNode(CatalogNodeModel selectedNode, bool needNavigateToLibrary = false)
        {
            // Reselecting the current node does nothing except the optional library navigation
            // below.
            if (_storage.CurrentNode != selectedNode)
            {
                _storage.CurrentNode = selectedNode;
                _storage.CurrentNode?.Select();
                
                // Queued low-priority tasks are dropped before listeners are notified.
                _taskManager.ClearQueue(PriorityEnum.Low);

                CurrentNodeChanged?.Invoke(_storage.CurrentNode);
                // A null node is stored and reported but not saved, and it then forces the gallery
                // view unless onboarding is active.
                SaveSelectedNodeToSettings(selectedNode);
                SwitchToGalleryIfNodeIsEmpty(selectedNode);
            }

            // Runs whether or not the node changed.
            if (needNavigateToLibrary)
                _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Publish(NavigationToViewRightPanelEnum.Library);
        }

        public void AddModelsToOpenedImages(List<IDAMImageModel> models)
        {
            _storage.OpenedImagesNodeModel?.AddImagesToFilter(models);
        }

        public IDAMImageModel TryGetSelectedImageModel(string fileName)
        {
           // Matches paths without regard to case: with a selected image at C:\Pics\a.jpg, asking
           // for c:\pics\A.JPG returns that model, while any other name, or no selection, yields
           // null.
           var isPathsEquals = string.Equals(_storage?.SelectedModel?.GetImagePath(), fileName, StringComparison.OrdinalIgnoreCase);
           return !isPathsEquals ? null : _storage?.SelectedModel;
        }

        public static void SaveSelectedNodeToSettings(CatalogNodeModel selectedNode)
        {
            // Navigation nodes are never saved, so the stored id keeps pointing at the last
            // non-navigation node.
            if(selectedNode != null && selectedNode.NodeType != NodeTypeEnum.Navigation)
                SaveSelectedNodeToSettings(selectedNode.ExtendedId);
        }

        private static void SaveSelectedNodeToSettings(string selectedNodeId)
        {
            SettingsProvider.DAMSettings.SelectedNodeId = selectedNodeId;
        }

        private static void SwitchToGalleryIfNodeIsEmpty(CatalogNodeModel selectedNode)
        {
            // During onboarding the current view is kept, even when the node is empty.
            var isOnboarding = NavigationManager.Instance.IsOnboardingMode();
            if (isOnboarding)
                return;

            if (selectedNode == null || !selectedNode.HasVisibleImages())
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Gallery);
        }
    }
}
