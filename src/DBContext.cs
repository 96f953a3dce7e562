/*
 * Fronts a single DBReactorWrapper that holds the open catalog and its preview database, and most
 * public methods pass one call straight to it for folders, collections, images, image states,
 * attributes, resources, previews, volumes and favorite aliases. OpenCatalog switches catalogs by
 * closing the current reactor and then building and initializing a new one through
 * TryOpenNewCatalog, OpenNewCatalog and InitializeReactor. If that fails, it reopens the previous
 * catalog. The reactor field stays null until a catalog opens, and only a few methods guard
 * against that, so the rest expect an open catalog. DBMajorVersion and SetVersion briefly close
 * the current reactor to work on another catalog file, then reopen it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DBCoreWinWrapper;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Sydalin.Core.Database;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Infrastructure.Interfaces;
using Newtonsoft.Json.Linq;


namespace Sydalin.DAM.Core
{
    public class DBContext
    {
        /// <summary>
        /// Taken only while OpenCatalog switches catalogs, so two switches cannot interleave. The
        /// forwarding methods do not take it.
        /// </summary>
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Receives each catalog path that opens successfully, in OpenNewCatalog.
        /// </summary>
        private readonly CatalogsHistoryManager _catalogsHistoryManager;
        private readonly IRuntimeInfoProvider _runtimeInfoProvider;
        /// <summary>
        /// Null until OpenNewCatalog installs a reactor that initialized successfully, and set back
        /// to null by CloseCatalog. Methods without a null-conditional call therefore need a
        /// catalog to be open.
        /// </summary>
        private DBReactorWrapper _dbReactorWrapper = null;
        private readonly DAMController _damController;
        /// <summary>
        /// Holds the current catalog path. CloseCatalog sets it to empty and OpenNewCatalog sets it
        /// on success, so an empty value means no catalog is open.
        /// </summary>
        private readonly IDAMCatalogPathsProvider _catalogPathsProvider;
        /// <summary>
        /// Preview database path of the open catalog. It is kept so that OpenCatalog,
        /// DBMajorVersion and SetVersion can reopen the same pair of files later.
        /// </summary>
        private string _currentPreviewCatalogFilePath = null;

        /// <summary>
        /// No catalog is opened here. OpenCatalog must succeed before any forwarding method that
        /// dereferences the reactor can be used.
        /// </summary>
        public DBContext(DAMController damController, IDAMCatalogPathsProvider catalogPathsProvider, IRuntimeInfoProvider runtimeInfoProvider, CatalogsHistoryManager catalogsHistoryManager)
        {
            _runtimeInfoProvider = runtimeInfoProvider.OrThrowIfNull(nameof(runtimeInfoProvider));
            _damController = damController.OrThrowIfNull(nameof(damController));
            _catalogPathsProvider = catalogPathsProvider.OrThrowIfNull(nameof(catalogPathsProvider));
            _catalogsHistoryManager = catalogsHistoryManager.OrThrowIfNull(nameof(catalogsHistoryManager));
        }

        /// <summary>
        /// Writes a copy of the open catalog to the given path. A catalog must be open.
        /// </summary>
        public void BackupCatalog(string backupToPath)
        {
            _dbReactorWrapper.Backup(backupToPath);
        }

        /// <summary>
        /// Returns whether a catalog is open afterwards and which one. Asking for the current path
        /// again leaves everything as it is. For example, if A is open and opening B fails, A is
        /// reopened and the result is (true, A). If both fail, the result is (false, empty string).
        /// </summary>
        public OpenCatalogResult OpenCatalog(string catalogFilePath, string previewCatalogFilePath, bool initialCatalogLoad = false)
        {
            bool catalogOpened = false;
            string openedCatalogPath = String.Empty;

            // Plain string equality, so the same file written with different casing or separators
            // counts as a new catalog and is closed and reopened.
            if (catalogFilePath == _catalogPathsProvider.CurrentCatalogFilePath)
            {
                catalogOpened = true;
                openedCatalogPath = catalogFilePath;
            }
            else
            {
                // Captured before the lock and before TryOpenNewCatalog, because CloseCatalog
                // clears the stored path and a failed open does not restore it.
                var reopenCatalogFilePath = _catalogPathsProvider.CurrentCatalogFilePath;
                var reopenPreviewCatalogFilePath = _currentPreviewCatalogFilePath;

                lock (_syncRoot)
                {
                    // When initialCatalogLoad is true, the current reactor is not closed before
                    // the new one is built.
                    var openedNewCatalog = TryOpenNewCatalog(catalogFilePath, previewCatalogFilePath, initialCatalogLoad);

                    if (openedNewCatalog)
                    {
                        catalogOpened = true;
                        openedCatalogPath = catalogFilePath;
                    }
                    else if (!string.IsNullOrEmpty(reopenCatalogFilePath))
                    {
                        // The fallback uses the default initialCatalogLoad of false. CloseCatalog
                        // runs again first; the failed attempt has already cleared the path.
                        if (TryOpenNewCatalog(reopenCatalogFilePath, reopenPreviewCatalogFilePath))
                        {
                            catalogOpened = true;
                            openedCatalogPath = reopenCatalogFilePath;
                        }
                    }
                }
            }

            return new OpenCatalogResult(catalogOpened, openedCatalogPath);
        }

        public bool GetIsSecondaryDBEmpty()
        {
            return _dbReactorWrapper.IsSecondaryDBEmpty();
        }

        /// <summary>
        /// Any exception from the reactor is logged and turned into a null result, so callers must
        /// check for null instead of catching.
        /// </summary>
        public DBFolderWithPath AddFolder(string name, long parentId, OSPath path, DBVolumeWrapper dbVolume)
        {
            DBFolderWithPath dbAddedEntities = null;
            try
            {
                dbAddedEntities = _dbReactorWrapper.AddFolder(name, parentId, path, dbVolume);
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
            }

            return dbAddedEntities;
        }

        public bool ChangeParentFolder(DBRefFolderWrapper dbFolder, DBRefFolderWrapper parentFolder)
        {
            return _dbReactorWrapper.ChangeParentFolder(dbFolder, parentFolder);
        }

        public DBFilterWrapper CreateCollection(string name, long parentId)
        {
            return _dbReactorWrapper.AddFilter(parentId, name);
        }

        public void UpdateCollection(DBFilterWrapper dbFilterWrapper)
        {
            _dbReactorWrapper.UpdateOrAddFilter(dbFilterWrapper);
        }

        public DBImportInformationWrapper GetCurrentImportInfo()
        {
            return _dbReactorWrapper.GetCurrentImportInfo();
        }

        public IDBImageWrapper AddImage(AddNewImageArgs args)
        {
            return _dbReactorWrapper.AddImage(args);
        }

        public void AddImageToCollection(IDBImageWrapper image, DBFilterWrapper collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            _dbReactorWrapper.AddImageToFilter(image, collection);
        }

        public void RemoveImageFromCollection(IDBImageWrapper image, DBFilterWrapper collection)
        {
            image = image.OrThrowIfNull(nameof(image));
            collection = collection.OrThrowIfNull(nameof(collection));
            _dbReactorWrapper.RemoveImageFromFilter(image, collection);
        }

        /// <summary>
        /// Returns null instead of throwing when no catalog is open. GetAllRefFolders and
        /// GetRootCollection below behave the same way.
        /// </summary>
        public DBRefFolderWrapper GetRootFolder()
        {
            return _dbReactorWrapper?.GetRootFolder();
        }

        public List<DBRefFolderWrapper> GetAllRefFolders()
        {
            return _dbReactorWrapper?.GetAllRefFolders();
        }

        public List<DBRefFolderWrapper> GetDescendants(DBRefFolderWrapper parent)
        {
            return _dbReactorWrapper.GetDescendants(parent);
        }

        public DBFilterWrapper GetRootCollection()
        {
            return _dbReactorWrapper?.GetRootFilter();
        }

        /// <summary>
        /// Returns nothing. Child collections are handed to DAMController through
        /// ChildCollectionsGottenInvoke, keyed by the parent's Id.
        /// </summary>
        public void GetChildCollections(DBFilterWrapper parent)
        {
            var filters = _dbReactorWrapper.GetChildFilters(parent);
            // Nothing is raised for a parent without children, so listeners only ever receive
            // non-empty lists.
            if (filters.Count == 0)
            {
                return;
            }

            _damController.ChildCollectionsGottenInvoke(parent.Id, filters);
        }

        public List<IDBImageWrapper> GetImages(DBRefFolderWrapper parent)
        {
            return _dbReactorWrapper.GetImages(parent);
        }

        public List<IDBImageWrapper> GetImagesForPath(DBPathWrapper path)
        {
            return _dbReactorWrapper.GetImagesForPath(path);
        }

        public List<IDBImageWrapper> GetOpenedImagesForRootPath(OSPath path, long volumeId)
        {
            return _dbReactorWrapper.GetOpenedImagesForRootPath(path, volumeId);
        }

        public IDBImageWrapper GetImage(DBPathWrapper path, string fileName)
        {
            return _dbReactorWrapper.GetImage(path, fileName);
        }

        public List<IDBImageWrapper> GetCollectionImages(DBFilterWrapper parent)
        {
            return _dbReactorWrapper.GetFilterImages(parent);
        }

        public void RemoveFolder(DBRefFolderWrapper refFolder, List<IDBImageWrapper> images)
        {
            _dbReactorWrapper.RemoveRefFolder(refFolder, images);
        }

        /// <summary>
        /// Returns null without touching the database when refFolder is null, or when neither the
        /// Windows path nor the volume changes. For example, renaming D:\Photos to D:\Photos on the
        /// same volume Id makes no call. Moving it to a volume with a different Id does call
        /// RenameRefFolder, even if the path is the same.
        /// </summary>
        public DBRefFolderTreeWrapper RenameFolder(DBRefFolderWrapper refFolder, DBPathWrapper path,
            DBVolumeWrapper oldVolume, DBVolumeWrapper newVolume, OSPath newPath)
        {
            DBRefFolderTreeWrapper dbRefFolderTree = null;
            if (refFolder != null)
            {
                // Reads path, newPath, oldVolume and newVolume, so all four must be non-null once
                // refFolder is given.
                if (path.Path.WinPath != newPath.WinPath || newVolume.Id != oldVolume.Id)
                {
                    dbRefFolderTree = _dbReactorWrapper.RenameRefFolder(refFolder, path, oldVolume, newVolume, newPath);
                }
            }

            return dbRefFolderTree;
        }

        /// <summary>
        /// Only the Windows path is compared here, unlike RenameFolder. A move to another volume
        /// under an unchanged path returns true and writes nothing.
        /// </summary>
        public bool RenamePath(DBPathWrapper path,
            DBVolumeWrapper oldVolume, DBVolumeWrapper newVolume, OSPath newPath)
        {
            var result = true;
            if (path.Path.WinPath != newPath.WinPath)
            {
                result = _dbReactorWrapper.RenamePath(path, oldVolume, newVolume, newPath);
            }

            return result;
        }

        public void RemoveCollection(DBFilterWrapper collection)
        {
            _dbReactorWrapper.RemoveFilter(collection);
        }

        public DBPathWrapper GetPath(long id)
        {
            return _dbReactorWrapper.GetPath(id);
        }

        /// <summary>
        /// Purges dangling paths before listing, so each call to this getter also modifies the
        /// catalog. GetPaths below does not do this.
        /// </summary>
        public List<DBPathWrapper> GetAllPaths()
        {
            _dbReactorWrapper.ClearDanglingPaths();
            return _dbReactorWrapper.GetAllPaths();
        }

        public List<string> GetPaths()
        {
            return _dbReactorWrapper.GetPaths();
        }

        public void ClearDanglingPaths()
        {
            _dbReactorWrapper.ClearDanglingPaths();
        }

        /// <summary>
        /// The image and list methods below reject null arguments with ArgumentNullException before
        /// the reactor is reached. Other arguments, such as newFileName or destPath, are passed on
        /// unchecked.
        /// </summary>
        public void RemoveImage(IDBImageWrapper dbImage)
        {
            if (dbImage == null)
            {
                throw new ArgumentNullException(nameof(dbImage));
            }

            _dbReactorWrapper.RemoveImage(dbImage);
        }

        public void RemoveImages(List<IDBImageWrapper> dbImages)
        {
            if (dbImages == null)
            {
                throw new ArgumentNullException(nameof(dbImages));
            }

            _dbReactorWrapper.RemoveImages(dbImages);
        }

        public bool RenameImage(IDBImageWrapper dbImage, string newFileName)
        {
            if (dbImage == null)
            {
                throw new ArgumentNullException(nameof(dbImage));
            }

            return _dbReactorWrapper.RenameImage(dbImage, newFileName);
        }

        public void ChangeImagesFolder(List<IDBImageWrapper> dbImages, DBPathWrapper destPath)
        {
            if (dbImages == null)
            {
                throw new ArgumentNullException(nameof(dbImages));
            }

            _dbReactorWrapper.ChangeImagesFolder(dbImages, destPath);
        }

        public IDBImageWrapper CopyImage(IDBImageWrapper dbImage, DBPathWrapper destPath, string destFileName, DBRefFolderWrapper destinationFolder)
        {
            if (dbImage == null)
            {
                throw new ArgumentNullException(nameof(dbImage));
            }

            return _dbReactorWrapper.CopyImageToFolder(dbImage, destPath, destFileName, destinationFolder);
        }

        /// <summary>
        /// Only guid is checked. The other text arguments go to the reactor as given.
        /// </summary>
        public IDBImageStateWrapper CreateImageState(string guid, string name, string data, string hash, bool isOriginal, string cropInfo, long imageOrientation)
        {
            if (guid == null)
            {
                throw new ArgumentNullException(nameof(guid));
            }

            return _dbReactorWrapper.CreateImageState(guid, name, data, hash, isOriginal, cropInfo,
                imageOrientation);
        }

        public List<IDBImageStateWrapper> CreateImageStates(List<IDBImageStateData> statesData)
        {
            return _dbReactorWrapper.CreateImageStates(statesData);
        }

        public IEnumerable<IDBImageStateWrapper> GetImageStates(IDBImageWrapper dbImage)
        {
            if (dbImage == null)
            {
                throw new ArgumentNullException(nameof(dbImage));
            }

            return _dbReactorWrapper.GetImageStates(dbImage);
        }

        public void SetImageStates(IDBImageWrapper dbImage, IEnumerable<IDBImageStateWrapper> states)
        {
            if (dbImage == null)
            {
                throw new ArgumentNullException(nameof(dbImage));
            }

            _dbReactorWrapper.SetImageStates(dbImage, states);
        }

        public void SetImagesStates(Dictionary<IDBImageWrapper, IEnumerable<IDBImageStateWrapper>> imagesStates)
        {
            if (imagesStates == null)
            {
                throw new ArgumentNullException(nameof(imagesStates));
            }

            _dbReactorWrapper.SetImagesStates(imagesStates);
        }

        public IDBImageStateWrapper GetCurrentImageState(IDBImageWrapper dbImage)
        {
            if (dbImage == null)
            {
                throw new ArgumentNullException(nameof(dbImage));
            }

            return _dbReactorWrapper.GetImageCurrentState(dbImage);
        }

        public Dictionary<long, IDBImageStateWrapper> GetImagesCurrentStates(
            IEnumerable<IDBImageWrapper> dbImages)
        {
            if (dbImages == null)
            {
                throw new ArgumentNullException(nameof(dbImages));
            }

            return _dbReactorWrapper.GetCurrentStates(dbImages);
        }

        /// <summary>
        /// state is checked before dbImage, so when both are null the exception names state.
        /// </summary>
        public void SetImageCurrentState(IDBImageWrapper dbImage, IDBImageStateWrapper state)
        {
            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }

            if (dbImage == null)
            {
                throw new ArgumentNullException(nameof(dbImage));
            }

            _dbReactorWrapper.SetImageCurrentState(dbImage, state);
        }

        public void SetImagesStatesWithCurrent(IEnumerable<SetImageStatesDTO> setImageStatesDTOs)
        {
            if (setImageStatesDTOs == null)
            {
                throw new ArgumentNullException(nameof(setImageStatesDTOs));
            }

            _dbReactorWrapper.SetImagesStatesWithCurrent(setImageStatesDTOs);
        }

        public void SetImageUserAttributes(IDBImageWrapper dbImage, IDBUserImgAttribWrapper state)
        {
            if (dbImage == null)
            {
                throw new ArgumentNullException(nameof(dbImage));
            }

            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }

            _dbReactorWrapper.SetImageUserAttributes(dbImage, state);
        }

        public void UpdateImagesUserAttributes(List<IDBUserImgAttribWrapper> userAttributes)
        {
            if (userAttributes == null)
            {
                throw new ArgumentNullException(nameof(userAttributes));
            }

            _dbReactorWrapper.UpdateImagesUserAttributes(userAttributes);
        }

        public void SetImageAttributes<T>(List<IDBUserImgAttribWrapper> imagesAttributes, IAttributeValue<T> attribute)
        {
            if (imagesAttributes == null)
            {
                throw new ArgumentNullException(nameof(imagesAttributes));
            }

            _dbReactorWrapper.SetImagesAttributes(imagesAttributes, attribute);
        }

        public void RemoveDanglingImageStates()
        {
            _dbReactorWrapper.RemoveDanglingStates();
        }

        public List<IDBImageStateWrapper> GetDanglingImageStates()
        {
            // ToList gives callers a list they can index and count, whatever sequence the reactor
            // returns.
            return _dbReactorWrapper.GetDanglingImageHistoryStates().ToList();
        }

        /// <summary>
        /// Overloaded to fetch either by numeric id or by one of the DefaultSmartFiltersEnum
        /// values.
        /// </summary>
        public DBSmartFilterWrapper GetSmartFilter(int id)
        {
            return _dbReactorWrapper.GetSmartFilter(id);
        }

        public List<DBSmartFilterWrapper> GetChildSmartFilters(DBSmartFilterWrapper parentSmartFilter)
        {
            return _dbReactorWrapper.GetChildSmartFilters(parentSmartFilter);
        }

        public DBSmartFilterWrapper GetSmartFilter(DefaultSmartFiltersEnum type)
        {
            return _dbReactorWrapper.GetSmartFilter(type);
        }

        /// <summary>
        /// Conditions are first turned into a JSON string. An empty result yields a null query
        /// rather than an empty select, so callers must handle null. A non-empty string is
        /// deserialized into AttributeQueriesModel and then turned into clauses by
        /// ParseAttributeQueries.
        /// </summary>
        public DBImageSelectWrapper GetSmartFilterQuery(DBSmartFilterWrapper dbSmartFilter)
        {
            DBImageSelectWrapper query = null;
            var rawQuery = ExpressionParserHelper.ParseFilterConditions(dbSmartFilter.FilterConditions);
            if (!string.IsNullOrEmpty(rawQuery))
            {
                var dataModels = JObject.Parse(rawQuery).ToObject<AttributeQueriesModel>();
                query = ParseAttributeQueries(dataModels);
            }

            return query;
        }

        public List<DBResourceWrapper> GetResourcesByHistoryStateID(long stateId)
        {
            return _dbReactorWrapper.GetResourcesByHistoryStateID(stateId);
        }

        public List<DBResourceWrapper> GetResourcesByHistoryState(IDBImageStateWrapper state)
        {
            return _dbReactorWrapper.GetResourcesByHistoryState(state);
        }

        public DBResourceWrapper GetResourceByPath(string path)
        {
            // The raw string is wrapped in OSPath because the reactor looks resources up by
            // OSPath.
            var osPath = new OSPath(path);
            return _dbReactorWrapper.GetResourceByPath(osPath);
        }

        /// <summary>
        /// Links the state to the resources of the state with id baseStateId. The returned bool
        /// comes from the reactor unchanged.
        /// </summary>
        public bool BindStateWithResourcesFromBaseStateID(IDBImageStateWrapper state, long baseStateId)
        {
            return _dbReactorWrapper.BindStateWithResourcesFromBaseStateID(state, baseStateId);
        }

        public bool BindStateWithResources(IDBImageStateWrapper state, IEnumerable<OSPath> paths)
        {
            return _dbReactorWrapper.BindStateWithResources(state, paths);
        }

        public void RemoveResource(DBResourceWrapper resource)
        {
            _dbReactorWrapper.RemoveResource(resource);
        }

        public List<DBResourceWrapper> GetDanglingResources()
        {
            return _dbReactorWrapper.GetDanglingResources();
        }

        public void ClearDanglingResources()
        {
            _dbReactorWrapper.ClearDanglingResources();
        }

        public void ClearDanglingHistoryStates()
        {
            _dbReactorWrapper.ClearDanglingHistoryStates();
        }

        public List<IDBImageWrapper> GetRecentlyAddedImages(DBImageSelectWrapper imageQuery)
        {
            return _dbReactorWrapper.GetRecentlyAddedImages(imageQuery);
        }

        /// <summary>
        /// Returns those of the given images that match the query.
        /// </summary>
        public List<IDBImageWrapper> GetImagesInQuery(DBImageSelectWrapper imageQuery, List<IDBImageWrapper> dbImages)
        {
            return _dbReactorWrapper.GetImagesInQuery(imageQuery, dbImages);
        }

        /// <summary>
        /// A null image is skipped silently instead of throwing, unlike the image methods above.
        /// </summary>
        public void SetImageExivAttributes(IDBImageWrapper dbImage, DBExivImgAttribWrapper metadata)
        {
            if (dbImage != null)
            {
                _dbReactorWrapper.SetImageExivAttributes(dbImage, metadata);
            }
        }

        /// <summary>
        /// Batch form. Each DTO carries its own image and metadata, and the collection is passed
        /// through without checks.
        /// </summary>
        public void SetImageExivAttributes(IEnumerable<SetImageExivDTO> imageExifs)
        {
            _dbReactorWrapper.SetImagesExivAttributes(imageExifs);
        }

        public void FetchImageAttributes(IDBImageWrapper image)
        {
            _dbReactorWrapper.FetchImageAttributes(image);
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so a failed fetch leaves the images as they were
        /// and the caller is not told.
        /// </summary>
        public void FetchImagesAttributes(List<IDBImageWrapper> images)
        {
            try
            {
                _dbReactorWrapper.FetchImagesAttributes(images);
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
            }
        }

        public DBPreviewWrapper AddPreview(OSPath fullPath, string previewId, string imageGuid, int width,
            long fileSize, int type, long modificationDate)
        {
            return _dbReactorWrapper.AddPreview(fullPath, previewId, imageGuid, width, fileSize, type,
                modificationDate);
        }

        public DBPreviewWrapper UpdatePreviewDate(string previewId, long modificationDate)
        {
            return _dbReactorWrapper.UpdatePreviewDate(previewId, modificationDate);
        }

        /// <summary>
        /// Returns -1 both when no catalog is open and when the query throws. Callers can therefore
        /// tell "unknown" apart from a real total of 0 bytes.
        /// </summary>
        public long GetSumPreviewSize()
        {
            try
            {
                return _dbReactorWrapper?.GetSumPreviewSize() ?? -1;
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
                return -1;
            }
        }

        /// <summary>
        /// countPreview is passed as given. How many previews come back is decided by the reactor.
        /// </summary>
        public List<DBPreviewWrapper> GetOldestPreview(int countPreview)
        {
            return _dbReactorWrapper.GetOldestPreviews(countPreview);
        }

        public void RemovePreview(DBPreviewWrapper preview)
        {
            _dbReactorWrapper.RemovePreview(preview);
        }

        /// <summary>
        /// Closes the current catalog first unless this is the initial load. A failure after that
        /// point leaves no catalog open, and OpenCatalog then tries to reopen the previous one.
        /// Every exception, including those rethrown by InitializeReactor, is logged and reported
        /// as false.
        /// </summary>
        private bool TryOpenNewCatalog(string catalogFilePath, string previewCatalogFilePath, bool initialCatalogLoad = false)
        {
            var openedCatalog = false;

            try
            {
                if (!initialCatalogLoad)
                {
                    CloseCatalog();
                }
                openedCatalog = OpenNewCatalog(catalogFilePath, previewCatalogFilePath);
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
            }

            return openedCatalog;
        }

        /// <summary>
        /// The reactor is owned here until it succeeds. The finally block disposes it if
        /// InitializeReactor returns false or throws, so a failed reactor is never left undisposed.
        /// Only after success are the path, the history and the preview path recorded, and the
        /// reactor installed.
        /// </summary>
        private bool OpenNewCatalog(string catalogFilePath, string previewCatalogFilePath)
        {
            // The running application's major version is handed to every reactor this class
            // creates.
            var dbReactor = new DBReactorWrapper(_runtimeInfoProvider.GetCurrentVersion().Major);
            var openedCatalog = false;
            try
            {
                openedCatalog = InitializeReactor(catalogFilePath, previewCatalogFilePath, dbReactor);
            }
            finally
            {
                if (!openedCatalog)
                {
                    dbReactor.Dispose();
                }
            }
            if (openedCatalog)
            {
                _catalogPathsProvider.SetCatalogFilePath(catalogFilePath);
                _catalogsHistoryManager.AddCatalogToHistory(catalogFilePath);
                _currentPreviewCatalogFilePath = previewCatalogFilePath;

                // The reactor is assigned last, so that if recording the path or history throws,
                // the field does not point at the new reactor.
                _dbReactorWrapper = dbReactor;
            }

            return openedCatalog;
        }

        /// <summary>
        /// Maps the result of Open to success or failure and shows messages to the user along the
        /// way. Ok, NeedMigrate and MissingPreviewDB all go on to InitializeOpenedCatalog. ReadOnly
        /// stops with false. Any other result throws, which the catch turns into a logged and
        /// rethrown error.
        /// </summary>
        private bool InitializeReactor(string catalogFilePath, string previewCatalogFilePath, DBReactorWrapper dbReactorWrapper)
        {
            bool initializeSucceeded;
            try
            {
                var openResult = dbReactorWrapper.Open(catalogFilePath, previewCatalogFilePath);
                switch (openResult)
                {
                    case OpenResultEnum.Ok:
                        initializeSucceeded = TryInitializeReactor(dbReactorWrapper);
                        if (!initializeSucceeded)
                        {
                            // The reactor is still disposed by OpenNewCatalog, because the result
                            // here is false.
                            MessageBox.Show(TranslatorExtension.Translate("Database initialization failed."));
                        }
                        break;
                    case OpenResultEnum.NeedMigrate:
                        // For C:\Catalogs\main.db the backup is written to C:\Catalogs\backup.db.
                        // GetDirectoryName returns null for a root path, and the empty fallback
                        // makes Path.Combine produce the relative name backup.db.
                        var dbFolderPath = System.IO.Path.GetDirectoryName(catalogFilePath);
                        if (dbFolderPath == null)
                        {
                            dbFolderPath = string.Empty;
                        }
                        var backupFileName = "backup.db";
                        var backupFilePath = System.IO.Path.Combine(dbFolderPath, backupFileName);
                        // The backup is taken before TryInitializeReactor runs, so the copy
                        // predates any changes initialization makes. The failure message below
                        // refers to it by file name.
                        dbReactorWrapper.Backup(backupFilePath);
                        MessageBox.Show(TranslatorExtension.Translate("Database migrate needed."));
                        initializeSucceeded = TryInitializeReactor(dbReactorWrapper);
                        if (!initializeSucceeded)
                        {
                            MessageBox.Show(string.Format(TranslatorExtension.Translate("Database migration failed. Database backup is stored near initial database as \"{0}\"."), backupFileName));
                        }
                        break;
                    // A missing preview database is not shown to the user. Initialization goes
                    // ahead as in the Ok case.
                    case OpenResultEnum.MissingPreviewDB:
                        initializeSucceeded = TryInitializeReactor(dbReactorWrapper);
                        break;
                    case OpenResultEnum.ReadOnly:
                        MessageBox.Show(TranslatorExtension.Translate("This catalog cannot be opened with the current version of Sydalin. Please try a newer version."));
                        initializeSucceeded = false;
                        break;
                    default:
                        MessageBox.Show(TranslatorExtension.Translate("Database opening failed."));
                        // The catch below shows "Database opening failed." a second time before
                        // rethrowing, so the user sees two messages for an unrecognized result.
                        throw new ArgumentException("Database initialize failed.");
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
                MessageBox.Show(TranslatorExtension.Translate("Database opening failed."));
                throw;
            }

            return initializeSucceeded;
        }

        /// <summary>
        /// Clears the stored path before disposing the reactor. The null-conditional dispose makes
        /// a second close, or a close with nothing open, do nothing.
        /// </summary>
        private void CloseCatalog()
        {
            _catalogPathsProvider.SetCatalogFilePath(string.Empty);
            _dbReactorWrapper?.Dispose();
            _dbReactorWrapper = null;
        }

        /// <summary>
        /// An empty model gives an empty select with no clauses. Each non-empty query string adds
        /// one conditional clause to the same select.
        /// </summary>
        private DBImageSelectWrapper ParseAttributeQueries(AttributeQueriesModel queries)
        {
            var subSelect = new DBImageSelectWrapper();
            if (!string.IsNullOrEmpty(queries.UserAttributesQuery))
            {
                var userClause = subSelect.GetClauseWithCondition(ClauseAttributesEnum.UserAttribute, queries.UserAttributesQuery, true);
                subSelect.JoinUserAttribute(userClause);
            }
            if (!string.IsNullOrEmpty(queries.ExivAttributesQuery))
            {
                var exivClause = subSelect.GetClauseWithCondition(ClauseAttributesEnum.Exiv, queries.ExivAttributesQuery, true);
                subSelect.JoinUserAttribute(exivClause);
            }
            return subSelect;
        }

        /// <summary>
        /// Converts any exception from InitializeOpenedCatalog into false after logging it, so
        /// InitializeReactor can show its own message.
        /// </summary>
        private bool TryInitializeReactor(DBReactorWrapper dbReactorWrapper)
        {
            try
            {
                dbReactorWrapper.InitializeOpenedCatalog();
                return true;
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
                return false;
            }
        }

        public List<DBVolumeWrapper> GetVolumesFromDB()
        {
            return _dbReactorWrapper.GetVolumesFromDB();
        }

        public DBVolumeWrapper AddVolume(string guid, string info)
        {
            return _dbReactorWrapper.AddVolumeToDB(guid, info);
        }

        /// <summary>
        /// Adds the path relative to the given volume. GetPathId below looks up the same pair.
        /// </summary>
        public DBPathWrapper AddPath(OSPath relativePath, DBVolumeWrapper volume)
        {
            return _dbReactorWrapper.AddPath(relativePath, volume);
        }

        public long GetPathId(OSPath relativePath, DBVolumeWrapper volume)
        {
            return _dbReactorWrapper.GetPathId(relativePath, volume);
        }

        public List<IDBImageWrapper> AddImages(List<AddNewImageArgs> args, DBRefFolderWrapper dbFolder, DBPathWrapper dbPath)
        {
            return _dbReactorWrapper.AddImagesToFolder(args, dbFolder, dbPath);
        }

        public Dictionary<long, IDBUserImgAttribWrapper> GetAllImageUserAttributes()
        {
            return _dbReactorWrapper.GetAllImageUserAttributes();
        }

        public Dictionary<long, DBExivImgAttribWrapper> GetAllImageExivAttributes()
        {
            return _dbReactorWrapper.GetAllImageExivAttributes();
        }

        /// <summary>
        /// Takes a folder tree node and a volume and passes both to the reactor in a single call.
        /// </summary>
        public void SaveAndFetchTree(IFolderTreeNode rootNode, DBVolumeWrapper volume)
        {
            _dbReactorWrapper.SaveAndFetchTree(rootNode, volume);
        }

        public void AddFavoriteAlias(DBBaseEntity dbBaseEntity, DBFavoriteAliasWrapper favoriteAlias)
        {
            _dbReactorWrapper.AddFavoriteAlias(dbBaseEntity, favoriteAlias);
        }

        public void RemoveFavoriteAlias(DBBaseEntity dbFolder, DBFavoriteAliasWrapper favoriteAlias)
        {
            _dbReactorWrapper.RemoveFavoriteAlias(dbFolder, favoriteAlias);
        }

        public ICollection<DBFavoriteAliasWrapper> GetAllFavoriteAliases()
        {
            return _dbReactorWrapper.GetAllFavoriteAliases();
        }

        public void UpdateFavoriteAlias(DBFavoriteAliasWrapper dbFilterFavoriteAlias)
        {
            _dbReactorWrapper.UpdateFavoriteAlias(dbFilterFavoriteAlias);
        }

        public void NormalizeTable(NormalizeTableType tableType)
        {
            _dbReactorWrapper.NormalizeTable(tableType);
        }

        /// <summary>
        /// Unlike GetImages(parent) above, this calls the reactor overload without arguments.
        /// </summary>
        public List<IDBImageWrapper> GetAllImages()
        {
            return _dbReactorWrapper.GetImages();
        }

        /// <summary>
        /// The current catalog's version comes from the open reactor. Any other catalog is read
        /// through a temporary reactor, with the current one closed around the read and then
        /// reopened from the stored paths. A DBCoreException while reading gives -1.
        /// </summary>
        public int DBMajorVersion(string catalogPath)
        {
            int version;
            var currentCatalogPath = _catalogPathsProvider.CurrentCatalogFilePath;
            var isCurrentCatalogVersion = currentCatalogPath == catalogPath;
            if (isCurrentCatalogVersion)
            {
                // This branch dereferences the reactor, so it needs a catalog to be open whenever
                // catalogPath equals the stored current path.
                version = _dbReactorWrapper.GetVersion();
            }
            else
            {
                _dbReactorWrapper?.Close();
                version = GetVersion(catalogPath);
                _dbReactorWrapper?.Open(currentCatalogPath, _currentPreviewCatalogFilePath);
            }

            return version;
        }

        /// <summary>
        /// Derives the preview path from the catalog path instead of taking it as an argument. The
        /// using block disposes the temporary reactor on both success and failure.
        /// </summary>
        private int GetVersion(string catalogPath)
        {
            try
            {
                using (var dbReactor = new DBReactorWrapper(_runtimeInfoProvider.GetCurrentVersion().Major))
                {
                    var previewPath = PreviewNameGenerator.GetPreviewDbFilePath(catalogPath);
                    dbReactor.Open(catalogPath, previewPath);
                    return dbReactor.GetVersion();
                }
            }
            catch (DBCoreException ex)
            {
                Log.Warning(ex);
                return -1;
            }
        }

        /// <summary>
        /// Stamps the running application's major version into the catalog. When it fails for a
        /// non-current catalog, the current reactor is reopened and this returns false.
        /// </summary>
        public bool SetVersion(string catalogPath)
        {
            var currentCatalogPath = _catalogPathsProvider.CurrentCatalogFilePath;
            // The same major version goes to the temporary reactor's constructor and into the
            // catalog, so the two always agree.
            var majorVersion = _runtimeInfoProvider.GetCurrentVersion().Major;
            var isCurrentCatalogVersion = currentCatalogPath == catalogPath;
            if (isCurrentCatalogVersion)
            {
                _dbReactorWrapper.SetDBMainAppVersion(majorVersion);
                return true;
            }

            // The current reactor is closed so the target catalog is not opened by two reactors at
            // once. It is reopened afterwards, also when stamping fails.
            _dbReactorWrapper?.Close();
            try
            {
                using (var dbReactor = new DBReactorWrapper(majorVersion))
                {
                    var previewPath = PreviewNameGenerator.GetPreviewDbFilePath(catalogPath);
                    // Open's result is not inspected here. Only a DBCoreException thrown by Open
                    // or by the version write leads to false.
                    dbReactor.Open(catalogPath, previewPath);
                    dbReactor.SetDBMainAppVersion(majorVersion);
                }
            }
            catch (DBCoreException ex)
            {
                Log.Warning(ex);
                _dbReactorWrapper?.Open(currentCatalogPath, _currentPreviewCatalogFilePath);
                return false;
            }

            // Reopens the catalog that was current before the call, with its stored preview path.
            _dbReactorWrapper?.Open(currentCatalogPath, _currentPreviewCatalogFilePath);
            return true;
        }
    }
}
