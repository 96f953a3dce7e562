using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Interfaces.Managers
{
    /// <summary>
    /// Owns the in-memory image models and keeps them in step with the database, the catalog and
    /// the gallery.
    /// </summary>
    public interface IImagesManager
    {
        /// <summary>
        /// Remove specified images from BD, catalog and memory.
        /// </summary>
        /// <param name="images">Images to delete.</param>
        /// <param name="raiseImagesRemoved">To raise ImagesRemoved event or not.</param>
        /// <param name="removeFromCache">To remove from local cache or not.</param>
        void RemoveImages(List<IDAMImageModel> images, bool raiseImagesRemoved, bool removeFromCache = true);

        /// <summary>
        /// True while folders are being imported.
        /// </summary>
        bool IsFoldersImporting { get; }

        /// <summary>
        /// Removes records from the database only, leaving memory and the catalog as they are.
        /// </summary>
        void RemoveImagesFromDB(List<IDAMImageModel> images);
        void RemoveImagesFromCatalogImmediately(List<IDAMImageModel> images);
        /// <summary>
        /// The delayed variant defers removal from the catalog, while the immediate one removes at
        /// once.
        /// </summary>
        void RemoveImagesFromCatalogWithDelay(List<IDAMImageModel> images);
        void RaiseNewImagesAdded(List<IDAMImageModel> images);


        /// <summary>
        /// Return IDAMImageModel instance which was already in memory(if exist) and write this instance to memory images dictionary in other case.
        /// </summary>
        /// <remarks>
        /// You should not use DBPathWrapper after calling of this method.
        /// </remarks>
        Task<List<IDAMImageModel>> GetExistingImageModelsAsync(DBPathWrapper path);
        /// <summary>
        /// When isInitialStateSet is true the model is created with its initial state already in
        /// place. When updateImageState is false, the image state is left as it is.
        /// </summary>
        Task<IDAMImageModel> CreateDAMImageModelAsync(IDBImageWrapper dbImage, bool isInitialStateSet = true, bool updateImageState = true);
        /// <summary>
        /// Gathers everything needed to add one file, including an optional document file stored
        /// next to the image.
        /// </summary>
        AddNewImageArgs CreateAddImageArgs(FileInfo imageFileInfo, FolderNodeModel parentFolder, FolderPathModel folderPathModel, ImageMetadata imageMetadata, FileInfo imageDocumentFile = null);
        /// <summary>
        /// The activeStepIndex chooses which of the history steps is current, so it has to be a
        /// valid index into that list.
        /// </summary>
        IDAMImageModel CreateNewImage(string imagePath, FolderNodeModel parentFolder, FolderPathModel folderPathModel,
            List<HistoryStepInfo> historySteps, int activeStepIndex, FileInfo imageDocumentFile);
        
        /// <summary>
        /// Gets db info about new added images. Id of returned data will be -1 if there is no new added images.
        /// </summary>
        Task<ImportInformationDataModel> GetCurrentImportInfoAsync();
        /// <summary>
        /// Turns database records into image models, one model per record.
        /// </summary>
        List<IDAMImageModel> GetImageModels(List<IDBImageWrapper> dbImages);
        Task<IDAMImageModel> GetImageModelAsync(string path, FolderNodeModel parentFolder);
        Task<IDAMImageModel> GetImageModelAsync(string imagePath, FolderNodeModel parentFolder,
            List<HistoryStepInfo> historySteps, int activeStepIndex, FileInfo imageDocumentFile);
        /// <summary>
        /// Rebuilds the gallery contents and can also navigate to the gallery or switch to edit
        /// mode.
        /// </summary>
        void UpdateImagesInGallery(bool needNavigateToGallery, bool isStateLoading = false, bool switchToEditMode = false);

        /// <summary>
        /// Removes not existing image models from memory and DB.
        /// </summary>
        void CleanDanglingImages(IReadOnlyCollection<IDAMImageModel> images);
        /// <summary>
        /// Returns false when the states could not be applied.
        /// </summary>
        Task<bool> SetCurrentImagesStatesAsync(List<IDAMImageModel> imageModels);
        void SetImagesColorAttribute(List<IDAMImageModel> imageModels, ImageColorType colorType);
        /// <summary>
        /// The rating is the star value given to every model in the list.
        /// </summary>
        void SetImagesRatingAttribute(List<IDAMImageModel> imageModels, int rating);
        void UpdateImagesRatingAttribute(List<IDAMImageModel> imageModels);
        void SetImagesFlagAttribute(List<IDAMImageModel> imageModels, ImageFlagType flagType);
        void SetImagesTrashedAttribute(List<IDAMImageModel> imageModels, bool isTrashed);
        /// <summary>
        /// The trashed date is a numeric timestamp and is stored as it is given.
        /// </summary>
        void SetImagesTrashedDateAttribute(List<IDAMImageModel> imageModels, long trashedDate);
        void SetImagesLostAttribute(List<IDAMImageModel> lostImages, bool isLost);
        
        /// <summary>
        /// Create new image from db or return existing if it already exist.
        /// </summary>
        Task<IDAMImageModel> CreateNewImageAsync(IDBImageWrapper dbImage);
        /// <summary>
        /// Moves lost images under the given folder so they resolve again.
        /// </summary>
        void LocateImages(List<IDAMImageModel> lostImages, FolderNodeModel folderNodeModel);
        /// <summary>
        /// Points images whose files were moved into the folder at its path.
        /// </summary>
        void ChangeImagesFolder(List<IDAMImageModel> images, FolderPathModel pathModel);
        bool HasImages();
        int GetTotalImagesCount();
        /// <summary>
        /// True when some image that is currently open lies under the given root path.
        /// </summary>
        bool GetIsAnyRootPathOpenedImages(string path);
        /// <summary>
        /// Checks the images of a node against the file system and stops when the token is
        /// cancelled.
        /// </summary>
        void ValidateImages(CatalogNodeModel node, IEnumerable<IDAMImageModel> images, System.Threading.CancellationToken token);
    }
}
