using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Managers.Nodes;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Import.DataModels;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Interfaces
{
    /// <summary>
    /// Owns the catalog's node trees and the managers that work on them, and raises events when
    /// nodes change.
    /// </summary>
    public interface INodeManager
    {
        /// <summary>
        /// Current node
        /// </summary>
        CatalogNodeModel CurrentNode { get; }

        /// <summary>
        /// Manages the favorite shortcuts.
        /// </summary>
        IFavoriteShortcutsManager FavoriteShortcutsManager { get; }

        /// <summary>
        /// Observable Root folder collection
        /// </summary>
        FoldersManager FoldersManager { get; }

        /// <summary>
        /// Sets and navigates to the node
        /// </summary>
        INodeNavigator NodeNavigator { get; }

        /// <summary>
        /// The top of the collection tree.
        /// </summary>
        CollectionNodeModel RootCollection { get; }
        AllPhotosNodeModel AllPhotosNodeModel { get; }
        RootFavoritesNodeModel RootFavorites { get; }

        /// <summary>
        /// Sets and navigates to this folder
        /// </summary>
        FolderNodeModel RootFolder { get; }
        IPathManager PathManager { get; }
        ImportManager ImportManager { get; }
        ImportForQuickEditsManager ImportForQuickEditsManager { get; }
        IFilePathsModel BlackListManager { get; }

        /// <summary>
        /// Raised with a parent folder and the folders created under it.
        /// </summary>
        event Action<FolderNodeModel, IEnumerable<FolderNodeModel>> CreateAllNonAddedFolders;
        /// <summary>
        /// Carries the images whose folder was removed.
        /// </summary>
        event Action<IReadOnlyCollection<IDAMImageModel>> ImagesWithoutFolderRemoved;
        event Action<FolderNodeModel> RootFolderAdded;
        event Action<FolderNodeModel> RootFolderRemoved;
        /// <summary>
        /// Raised once the root nodes are ready.
        /// </summary>
        event Action RootNodesInitialized;
        /// <summary>
        /// Raised when the selected folder is deleted.
        /// </summary>
        event Action SelectedFolderDeleted;

        /// <summary>
        /// Reports progress and can be canceled through the token.
        /// </summary>
        FolderImportProgressDTO CreateFolder(AddFolderParameters parameters,
                                             Common.Infrastructure.DataModels.Abstract.ProgressReporter progressReporter,
                                             CancellationToken token);

        /// <summary>
        /// Adds a folder to the DB
        /// </summary>
        FolderImportProgressDTO CreateFolderModels(IFolderTreeNode treeNodeDto,
                AddFolderParameters parameters,
                Common.Infrastructure.DataModels.Abstract.ProgressReporter progressReporter,
                CancellationToken token);

        /// <summary>
        /// Creates a sub folder for the given folder
        /// </summary>
        void CreateSubfolder(FolderNodeModel parent);

        /// <summary>
        /// Gets every image in the given folder.
        /// </summary>
        IReadOnlyCollection<IDAMImageModel> GetAllImagesByFolderModel(FolderNodeModel folder);

        /// <summary>
        /// Gets the current import information.
        /// </summary>
        Task<ImportInformationDataModel> GetCurrentImportInfoAsync();
        Task<DBImageSelectWrapper> GetSmartFilterQueryAsync(DBSmartFilterWrapper smartFilter);
        /// <summary>
        /// Each pair holds a node and its depth in the tree, down to the given depth.
        /// </summary>
        List<(CatalogNodeModel node, int depth)> GetNodeWithChildrenForRoot(int depth);

        /// <summary>
        /// Gets the node model for a built-in smart filter.
        /// </summary>
        SmartFilterNodeModel GetSmartFilterModel(DefaultSmartFiltersEnum type);
        /// <summary>
        /// Returns the files under the folder that are not yet in the catalog; the token cancels
        /// the scan.
        /// </summary>
        List<System.IO.FileInfo> GetValidatedNonAddedData(FolderNodeModel folderModel, CancellationToken cancellationToken);
        FolderNodeModel GetSelectedRefFolder();
        /// <summary>
        /// HasCollections and HasNodes return simple yes-or-no checks.
        /// </summary>
        bool HasCollections();
        bool HasNodes();

        /// <summary>
        /// Selects root collection, root favourite folder,
        /// removes non added folders, asynchronously initializes root folders
        /// </summary>
        Task InitNodesAsync();

        /// <summary>
        /// The original folder is passed so both folders can be updated.
        /// </summary>
        void MoveImages(List<IDAMImageModel> images, FolderNodeModel originalFolder, FolderNodeModel destinationFolder);
        /// <summary>
        /// Like MoveImages for files already moved on disk: only the catalog and the nodes follow.
        /// </summary>
        void ChangeImagesRefFolder(List<IDAMImageModel> images, FolderNodeModel sourceFolder, FolderNodeModel destinationFolder);
        /// <summary>
        /// Adds the folders through the folder importer, without a progress dialog.
        /// </summary>
        Task AddNewFolderAsync(IEnumerable<AddFolderParameters> parameters);
        /// <summary>
        /// Raises ImagesWithoutFolderRemoved for the given images.
        /// </summary>
        void RaiseImagesWithoutFolderRemoved(IReadOnlyCollection<IDAMImageModel> imagesToRemove);
        void RaiseNodesChanged();
        /// <summary>
        /// Takes only an id; the catalog record is not passed.
        /// </summary>
        void RemoveCollectionFromCache(long collectionId);
        /// <summary>
        /// Removes the selected collection node with its children
        /// </summary>
        void RemoveCollectionFromCatalog(CollectionNodeModel collectionModel);

        /// <summary>
        /// Removes the folder from the cache, not from the catalog.
        /// </summary>
        void RemoveFolderFromCache(FolderNodeModel folder);

        /// <summary>
        /// Removes without a dialog, unlike RemoveFolderFromCatalogWithDialog.
        /// </summary>
        void RemoveFolderFromCatalogImmediately(FolderNodeModel folderModel);

        /// <summary>
        /// Shows confirmation dialog to remove the selected folder from catalog
        /// </summary>
        void RemoveFolderFromCatalogWithDialog(FolderNodeModel folderModel);

        /// <summary>
        /// A third removal form, alongside the immediate and dialog forms.
        /// </summary>
        void RemoveFolderFromCatalogWithDelay(FolderNodeModel folderModel);
        /// <summary>
        /// Removes an image from a collection.
        /// </summary>
        void RemoveImageFromCollection(IDBImageWrapper dBImage, DBFilterWrapper dBCollection);
        /// <summary>
        /// Like RemoveCollectionFromCache, removes the smart filter from the cache by id only.
        /// </summary>
        void RemoveSmartFilterFromCache(long smartFilterId);

        /// <summary>
        /// Renames the folder
        /// </summary>
        /// <param name="folderModel">Folder node to rename</param>
        /// <param name="newPath">New folder path</param>
        /// <returns>True if renaming was successful, false otherwise</returns>
        bool RenameFolder(FolderNodeModel folderModel, string newPath);

        /// <summary>
        /// Passes the same tree and volume as the database's SaveAndFetchTree.
        /// </summary>
        void SaveToDBAndFetchTree(IFolderTreeNode rootNode, DBVolumeWrapper volume);

        /// <summary>
        /// Stops folders from loading.
        /// </summary>
        void StopLoadFolders();
        /// <summary>
        /// The bool result reports whether the path was updated.
        /// </summary>
        bool TryUpdateFolderPath(FolderNodeModel folderModel, string path);

        /// <summary>
        /// Saves changes to a collection.
        /// </summary>
        void UpdateCollection(DBFilterWrapper dbFilterWrapper);
        /// <summary>
        /// Updates whether images match a smart filter's query.
        /// </summary>
        void UpdateIsImagesInQuery(IReadOnlyCollection<IDAMImageModel> images, SmartFilterNodeModel smartFilterModel);

        /// <summary>
        /// Copies images into the destination folder.
        /// </summary>
        Task CopyImagesAsync(IReadOnlyCollection<IDAMImageModel> images, FolderNodeModel destinationFolder);

        /// <summary>
        /// Asynchronously adds specified images to a collection and saves it
        /// </summary>
        Task LinkImagesWithCollectionAsync(CollectionNodeModel collection, List<IDAMImageModel> images);

        /// <summary>
        /// Asynchronously creates a collection in DB, adds images to it and fills it in nodes
        /// </summary>
        Task CreateCollectionAsync(CollectionNodeModel parent = null, List<IDAMImageModel> images = null);

        /// <summary>
        /// Builds a search from a pattern and a set of images.
        /// </summary>
        void CreateSearchQuery(string pattern, List<IDAMImageModel> images);

        /// <summary>
        /// Gets the database record of a built-in smart filter by type.
        /// </summary>
        Task<DBSmartFilterWrapper> GetSmartFilterAsync(DefaultSmartFiltersEnum type);
    }
}
