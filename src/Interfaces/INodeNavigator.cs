using System;
using System.Collections.Generic;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Interfaces
{
    /// <summary>
    /// Tracks the current node and which kind of node is selected.
    /// </summary>
    public interface INodeNavigator
    {
        /// <summary>
        /// Each flag answers one question about the current node.
        /// </summary>
        bool IsAllPhotosSelected { get; }
        bool IsAlbumSelected { get; }
        bool IsFolderSelected { get; }
        bool IsSmartFilterSelected { get; }
        bool IsCurrentNodeTrash { get; }
        bool IsCurrentNodeLostEdits { get; }

        /// <summary>
        /// Raised with the new current node.
        /// </summary>
        event Action<CatalogNodeModel> CurrentNodeChanged;

        /// <summary>
        /// Sets and navigates to the node. Works with any nodes.
        /// </summary>
        /// <param name="selectedNode">Node to navigate to</param>
        /// <param name="needNavigateToLibrary">Need to change the state to Library</param>
        void SetCurrentNode(CatalogNodeModel selectedNode, bool needNavigateToLibrary = false);

        /// <summary>
        /// Sets and navigates to "All photos"
        /// </summary>
        void SetAllPhotosAsCurrentNode();

        /// <summary>
        /// Sets and navigates to opened images only
        /// This is used as a temporary option in the left panel
        /// </summary>
        void SetOpenedImagesAsCurrentNode();

        /// <summary>
        /// Sets and navigates to the node from Settings
        /// </summary>
        void SetCurrentNodeFromSettings();

        /// <summary>
        /// Try-prefixed, so a caller should be ready for no match.
        /// </summary>
        IDAMImageModel TryGetSelectedImageModel(string fileName);

        /// <summary>
        /// Adds models to the opened-images list used by SetOpenedImagesAsCurrentNode.
        /// </summary>
        void AddModelsToOpenedImages(List<IDAMImageModel> models);
    }
}
