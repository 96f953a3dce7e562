using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.DataModels.BaseStates;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Import.DataModels;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Interfaces
{
    /// <summary>
    /// Catalog database access for folders, paths, images, history states, previews, collections,
    /// smart filters and favorite aliases. Many operations come in both Sync and Async forms.
    /// </summary>
    public interface IDBManager
    {
        /// <summary>
        /// Reports whether this manager is a fake implementation, which callers can check.
        /// </summary>
        bool IsFake { get; }
        /// <summary>
        /// The id is passed in with the name, path and volume of the new folder.
        /// </summary>
        DBFolderWithPath AddFolderSync(string name, long id, OSPath osPath, VolumeModel volume);
        IDBImageWrapper AddImageSync(AddNewImageArgs addImageArgs);
        Task<IDBImageWrapper> AddImageAsync(AddNewImageArgs addImageArgs);

        /// <summary>
        /// The bool result reports whether the image was added.
        /// </summary>
        Task<bool> AddImageToCollectionAsync(IDBImageWrapper dbImage, DBFilterWrapper collection);
        
        /// <summary>
        /// Adds new path to DB
        /// </summary>
        DBPathWrapper AddPath(OSPath relativePath, VolumeModel volume);
        
        /// <summary>
        /// Asynchronously Adds new path to DB
        /// </summary>
        Task<DBPathWrapper> AddPathAsync(OSPath relativePath, VolumeModel volume);

        /// <summary>
        /// Adds preview for an image to DB.
        /// <para>If preview with the specified size already exists for the image, overwrites it.</para>
        /// </summary>
        /// <param name="fullPath">Full Path</param>
        void AddPreview(string fullPath, string previewId, string imageGuid, int width, int type, long fileSize);

        /// <summary>
        /// Adds volume to DB
        /// </summary>
        DBVolumeWrapper AddVolume(string guid, string info);
        /// <summary>
        /// Copies the catalog to the given path.
        /// </summary>
        void BackupCatalog(string backupToPath);

        /// <summary>
        /// Binds state with states from resources
        /// </summary>
        bool BindStateWithResources(IDBImageStateWrapper state, IEnumerable<OSPath> paths);
        
        /// <summary>
        /// Binds the state to the resources of another state, given by its id.
        /// </summary>
        Task<bool> BindStateWithResourcesFromBaseStateIDAsync(IDBImageStateWrapper state, long baseStateId);

        /// <summary>
        /// Changes images folder in DB.
        /// <para>Can be significant performance hit, because of filling up path and resource caches.</para>
        /// </summary>
        /// <param name="images">Images to change folder</param>
        /// <param name="destinationFolderPath">Model with path information of destination folder</param>
        void ChangeImagesFolderSync(IReadOnlyCollection<IDAMImageModel> images, FolderPathModel destinationFolderPath);
        
        /// <summary>
        /// Changes images folder in DB.
        /// <para>Can be significant performance hit, because of filling up path and resource caches.</para>
        /// </summary>
        /// <param name="images">Images to change folder</param>
        /// <param name="destinationFolderPath">Model with path information of destination folder</param>
        void ChangeImagesFolder(IReadOnlyCollection<IDAMImageModel> images, FolderPathModel destinationFolderPath);
        /// <summary>
        /// Loads catalog from DB, if there's no catalog, creates a new catalog.
        /// <para></para>
        /// Loads the default catalog regardless of <see cref="IDAMStateSettings.CatalogPath"/> value
        /// </summary>
        /// <param name="catalogFilePath">File path of the main catalog that should be opened</param>
        /// <param name="previewCatalogFilePath">File path of the preview catalog that should be opened</param>
        OpenCatalogResult LoadInitialCatalog(string catalogFilePath, string previewCatalogFilePath);

        /// <summary>
        /// Loads the specified catalog from DB or runs the migration.
        /// </summary>
        /// <param name="catalogFilePath">File path of the main catalog that should be opened</param>
        /// <param name="previewCatalogFilePath">File path of the preview catalog that should be opened</param>
        OpenCatalogResult ChangeCatalog(string catalogFilePath, string previewCatalogFilePath);
        /// <summary>
        /// Reports whether the secondary database is empty.
        /// </summary>
        Task<bool> GetIsSecondaryDBEmptyAsync();

        /// <summary>
        /// Changes parent folder for a folder
        /// </summary>
        bool ChangeParentFolder(DBRefFolderWrapper dbFolder, DBRefFolderWrapper parentFolder);

        /// <summary>
        /// Removes all the records which are no longer needed in the database
        /// <para>
        /// Can be called when app is idle and there is no need to hurry clearing dangling records in the background
        /// </para>
        /// </summary>
        void ClearDanglingRecords();
        
        /// <summary>
        /// Removes all paths that are not in any smart folder
        /// </summary>   
        void ClearDanglingPaths();
        
        /// <summary>
        /// Removes all the resources with zero states
        /// <para>Can be called when app is idle and there is no need to hurry clearing dangling records in the background</para>
        /// </summary>
        void ClearDanglingResources();
        
        /// <summary>
        /// Removes all the image states with no name (unnamed history steps) and no parent states
        /// </summary>
        void ClearDanglingStates();
        
        /// <summary>
        /// Creates another instance of image and saves image file in the destination folder
        /// </summary>
        IDBImageWrapper CopyImage(IDAMImageModel image, string destFilePath, FolderNodeModel destinationFolder);

        /// <summary>
        /// Creates a new collection
        /// </summary>
        /// <param name="id">Expected parent id</param>
        DBFilterWrapper CreateCollectionSync(string name, long id);
        
        /// <summary>
        /// Makes one database state from one history step.
        /// </summary>
        Task<IDBImageStateWrapper> CreateImageStateAsync(HistoryStepInfo step);

        /// <summary>
        /// Builds a state from raw fields; the crop info is passed as a string and the orientation
        /// as a number.
        /// </summary>
        Task<IDBImageStateWrapper> CreateImageStateAsync(string guid,
                                                         string name,
                                                         string data,
                                                         string hash,
                                                         bool isOriginal,
                                                         string cropInfo,
                                                         long imageOrientation);
        
        /// <summary>
        /// The list form of the history-step overload.
        /// </summary>
        List<IDBImageStateWrapper> CreateImageStates(List<HistoryStepInfo> steps);

        /// <summary>
        /// Declared on the interface itself, so callers can release the manager through this type.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Fetches all the additional image attributes from DB
        /// </summary>
        void FetchImageAttributes(IDBImageWrapper dbImage);
        
        /// <summary>
        /// The list form of FetchImageAttributes; despite the parameter name, it takes many images.
        /// </summary>
        void FetchImagesAttributes(List<IDBImageWrapper> dbImage);

        /// <summary>
        /// Returns all the paths
        /// </summary>
        List<DBPathWrapper> GetAllPaths();

        /// <summary>
        /// Returns the size of all the generated preview in bytes
        /// </summary>
        long GetAllPreviewsSize();

        /// <summary>
        /// Asynchronously fills up sub collections for the given smart folder
        /// </summary>
        Task<bool> GetChildCollectionsAsync(CollectionNodeModel collection);
        
        /// <summary>
        /// Returns the child filters of the given smart filter node.
        /// </summary>
        Task<List<DBSmartFilterWrapper>> GetChildSmartFiltersAsync(SmartFilterNodeModel smartFilter);
        /// <summary>
        /// Returns list of images linked with collection
        /// </summary>
        List<IDBImageWrapper> GetCollectionImagesSync(DBFilterWrapper parent);

        /// <summary>
        /// Asynchronously returns the current state of the image
        /// </summary>
        Task<IDBImageStateWrapper> GetCurrentImageStateAsync(IDAMImageModel image);
        
        /// <summary>
        /// Sets current state for images
        /// </summary>
        Task<bool> SetCurrentImagesStateAsync(List<IDAMImageModel> images);

        /// <summary>
        /// Gets current import info from database.
        /// <para>
        /// <b>NOTE!!!</b> Info.FilterId contains path ID, not filter ID
        /// </para>
        /// </summary>
        Task<DBImportInformationWrapper> GetCurrentImportInfoAsync();
        

        /// <summary>
        /// Returns all the resources which do not connected to any states
        /// </summary>
        List<DBResourceWrapper> GetDanglingResources();

        /// <summary>
        /// Gets all the images connected to specified folder
        /// </summary>
        List<IDBImageWrapper> GetImagesSync(DBRefFolderWrapper parentFolder);
        
        /// <summary>
        /// Gets all the images for specified path
        /// </summary>
        List<IDBImageWrapper> GetImagesForPathSync(DBPathWrapper path);
        
        /// <summary>
        /// Returns IDbImages for all opened raws/jpg for the specified root folder path.
        /// The raw files are those files that have unsaved changes.
        /// <para>This would mainly be used to show lost edits so it also filters based on the volume Id.</para>
        /// </summary>
        List<IDBImageWrapper> GetOpenedImagesForRootPathSync(OSPath rootFolderPath, long volumeId);

        /// <summary>
        /// Asynchronously returns all the states which are linked to the image
        /// </summary>
        Task<List<IDBImageStateWrapper>> GetImageStatesAsync(IDAMImageModel image);
        /// <summary>
        /// Finds an image by its full path within the given folder path.
        /// </summary>
        Task<IDBImageWrapper> GetImageAsync(string fullPath, FolderPathModel directoryPath);

        /// <summary>
        /// Returns oldest generated previews
        /// </summary>
        /// <param name="countPreview">Count preview in the list</param>
        List<DBPreviewWrapper> GetOldestPreview(int countPreview);
        
        /// <summary>
        /// Looks up a path record by id.
        /// </summary>
        Task<DBPathWrapper> GetPathAsync(long id);
        /// <summary>
        /// The id of a relative path on a volume; the path is keyed by both.
        /// </summary>
        long GetPathId(OSPath relativePath, VolumeModel volume);
        /// <summary>
        /// The async form of GetPathId.
        /// </summary>
        Task<long> GetPathIdAsync(OSPath relativePath, VolumeModel volume);
        /// <summary>
        /// Returns paths as plain strings, unlike GetAllPaths.
        /// </summary>
        List<string> GetPaths();
        /// <summary>
        /// The query decides which recently added images are returned.
        /// </summary>
        List<IDBImageWrapper> GetRecentlyAddedImagesSync(DBImageSelectWrapper query);
        DBResourceWrapper GetResourceByPath(string path);
        /// <summary>
        /// The resources bound to a history state.
        /// </summary>
        List<DBResourceWrapper> GetResourcesByHistoryState(IDBImageStateWrapper state);
        /// <summary>
        /// The same lookup as above, by state id.
        /// </summary>
        Task<List<DBResourceWrapper>> GetResourcesByHistoryStateIDAsync(long stateId);
        /// <summary>
        /// The top collection, the parent of the others.
        /// </summary>
        Task<DBFilterWrapper> GetRootCollectionAsync();
        Task<List<DBRefFolderWrapper>> GetAllRefFoldersAsync();
        /// <summary>
        /// The top reference folder.
        /// </summary>
        Task<DBRefFolderWrapper> GetRootFolderAsync();

        /// <summary>
        /// Builds the select query that defines the smart filter's contents.
        /// </summary>
        Task<DBImageSelectWrapper> GetSmartFilterQueryAsync(DBSmartFilterWrapper smartFilter);
        List<DBVolumeWrapper> GetVolumes();
        /// <summary>
        /// Removes the collection record.
        /// </summary>
        void RemoveCollection(DBFilterWrapper dbCollection);
        /// <summary>
        /// Removes a folder from DB
        /// </summary>
        /// <param name="dbFolder">Folder to remove</param>
        /// <param name="dbImages">Full list of images (including the sub-folders') that can be removed</param>
        void RemoveFolder(DBRefFolderWrapper dbFolder, List<IDBImageWrapper> dbImages = null);
        /// <summary>
        /// Removes the given image records.
        /// </summary>
        void RemoveImages(List<IDBImageWrapper> dbImages);

        /// <summary>
        /// Unlinks an image from a collection; the image itself is kept.
        /// </summary>
        void RemoveImageFromCollection(IDBImageWrapper dbImage, DBFilterWrapper collection);
        /// <summary>
        /// Removes preview for an image
        /// </summary>
        void RemovePreview(DBPreviewWrapper dBPreviewWrapper);
        /// <summary>
        /// Deletes the only resource
        /// </summary>
        void RemoveResource(DBResourceWrapper resource);
        /// <summary>
        /// Renames folder in DB
        /// </summary>
        DBRefFolderTreeWrapper RenameFolder(FolderNodeModel folderModel, DBVolumeWrapper newVolume, OSPath newName);
        /// <summary>
        /// The bool result reports whether the path was renamed.
        /// </summary>
        bool RenamePath(FolderPathModel pathModel, DBVolumeWrapper newVolume, OSPath newName);
        /// <summary>
        /// Takes only the new file name, not a full path.
        /// </summary>
        void RenameImage(IDAMImageModel imageModel, string newFileName);

        /// <summary>
        /// Writes one set of user attributes for one image.
        /// </summary>
        void SetImageAttributes(IDBImageWrapper image, IDBUserImgAttribWrapper imageAttributes);
        /// <summary>
        /// Writes many attribute sets in one call.
        /// </summary>
        void UpdateImagesAttributes(List<IDBUserImgAttribWrapper> imagesAttributes);
        /// <summary>
        /// Sets one typed attribute value on every listed attribute set.
        /// </summary>
        void SetImagesAttributes<T>(List<IDBUserImgAttribWrapper> imagesAttributes, IAttributeValue<T> attribute);
        /// <summary>
        /// Sets images attributes synchronously
        /// </summary>
        void SetImagesAttributesSync<T>(List<IDBUserImgAttribWrapper> imagesAttributes, IAttributeValue<T> attribute);
        /// <summary>
        /// Makes the given state current for the image.
        /// </summary>
        void SetImageCurrentState(IDBImageStateWrapper state, IDAMImageModel image);
        /// <summary>
        /// Takes an array, unlike the list-based state setters.
        /// </summary>
        Task<bool> SetImagesStatesWithCurrentAsync(IDAMImageModel[] images);
        /// <summary>
        /// Replaces the image's state list.
        /// </summary>
        void SetImageStates(IDAMImageModel image, List<IDBImageStateWrapper> states);
        /// <summary>
        /// Writes states for many images in one call.
        /// </summary>
        void SetImagesStates(List<IDAMImageModel> images);
        /// <summary>
        /// Saves changes to a collection.
        /// </summary>
        void UpdateCollection(DBFilterWrapper dbCollection);
        /// <summary>
        /// Updates whether each image matches the smart filter's query.
        /// </summary>
        void UpdateIsImagesInQuery(IReadOnlyCollection<IDAMImageModel> images, SmartFilterNodeModel smartFilterModel);
        /// <summary>
        /// Updates the date of the preview, so the oldest-preview lookup sees it as recent.
        /// </summary>
        void UpdatePreviewDate(string previewId);

        /// <summary>
        /// Adds images to the folder and returns newly added records. Also, if there are any paths missing in the database, they are added
        /// </summary>
        /// <param name="args">List of images</param>
        /// <param name="refFolder">Folder to add images to</param>
        /// <param name="dbPath">Common path for all the images</param>
        List<IDBImageWrapper> AddImagesToFolder(List<AddNewImageArgs> args, DBRefFolderWrapper refFolder, DBPathWrapper dbPath);

        /// <summary>
        /// Sets image EXIV attributes
        /// </summary>
        void SetImageMetadata(IDBImageWrapper image, DBExivImgAttribWrapper exivAttributes);

        /// <summary>
        /// Sets EXIV attributes of many images in one queued operation
        /// </summary>
        void SetImagesMetadata(IEnumerable<SetImageExivDTO> imageExifs, SubPriorityEnum priority);
        
        /// <summary>
        /// Saves folder tree to DB
        /// </summary>
        void SaveAndFetchTree(IFolderTreeNode rootNode, DBVolumeWrapper volume);

        /// <summary>
        /// Nullifies the Note node objects recursively after import
        /// </summary>
        void ClearTree(FolderTreeNodeDTO rootNode);
        
        /// <summary>
        /// Adds a favourite alias
        /// </summary>
        void AddFavoriteAlias(DBBaseEntity dbBaseEntity, DBFavoriteAliasWrapper favoriteAlias);
        
        /// <summary>
        /// Removes a Favorite Alias
        /// </summary>
        void RemoveFavoriteAlias(DBBaseEntity baseEntity, DBFavoriteAliasWrapper favoriteAlias);
        
        /// <summary>
        /// Updates a favourite alias
        /// </summary>
        void UpdateFavoriteAlias(DBFavoriteAliasWrapper dbFilterFavoriteAlias);
        
        /// <summary>
        /// Gets all the favourite aliases
        /// </summary>
        ICollection<DBFavoriteAliasWrapper> GetAllFavoriteAliases();

        /// <summary>
        /// Normalizes the Favorite Alias table to remove dangling records
        /// </summary>
        /// <param name="tableType">which table should be normalized Filter or Image</param>
        void NormalizeFavoriteAliasesTable(NormalizeTableType tableType);
        /// <summary>
        /// Loads every image record.
        /// </summary>
        Task<List<IDBImageWrapper>> GetAllImagesAsync();
        /// <summary>
        /// Returns the states that ClearDanglingStates would remove.
        /// </summary>
        List<IDBImageStateWrapper> GetDanglingImageStates();
        /// <summary>
        /// Reads the major version stored for the catalog at this path.
        /// </summary>
        int GetDBMajorVersion(string catalogPath);
        /// <summary>
        /// One of the built-in smart filters, chosen by type.
        /// </summary>
        Task<DBSmartFilterWrapper> GetSmartFilterAsync(DefaultSmartFiltersEnum type);
        /// <summary>
        /// The bool result reports whether the version was written.
        /// </summary>
        bool SetDBMajorVersion(string catalogPath);
    }
}
