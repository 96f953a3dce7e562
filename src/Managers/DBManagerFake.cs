/*
 * Implements the database manager interface in memory. Images, paths, volumes and image states are
 * kept in lists owned by the instance, while most other members do nothing or return fixed results
 * such as true, null, empty lists or -1. Each new image, path, added volume and state gets its id
 * from one shared counter, so those ids are unique within one instance. The constructor adds a
 * volume with id 1 and a first image state, so GetVolumes and GetImageStatesAsync are not empty
 * right after construction. Several getters return the internal lists themselves, so callers see
 * later additions, and Dispose clears those lists in place.
 */
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Enums;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Import.DataModels;
using Sydalin.DAM.Core.Models.Nodes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Unity;
using System.Threading;

namespace Sydalin.DAM.Core.Managers
{
    /// <summary>
    /// IsFake always returns true. Only the add and lookup members for images, paths, volumes and
    /// states read or change stored data.
    /// </summary>
    public class DBManagerFake : IDBManager
    {
        private DAMController _damController;
        private readonly List<int> _usedIDsList;
        /// <summary>
        /// Starts with the volume added by the constructor. AddVolume appends to it, and GetVolumes
        /// returns this same list.
        /// </summary>
        private List<DBVolumeWrapper> _volumesList;
        /// <summary>
        /// Filled by AddPath and AddPathAsync and searched by GetPathAsync, GetPathId and
        /// GetPathIdAsync. Entries are never removed one at a time.
        /// </summary>
        private List<DBPathWrapper> _pathsList;
        /// <summary>
        /// Filled only by AddImageSync and AddImageAsync. GetImagesSync returns it whole.
        /// </summary>
        private List<IDBImageWrapper> _dbImagesList;
        /// <summary>
        /// Holds the state from the constructor plus those created later. CreateImageStates empties
        /// it before it refills it.
        /// </summary>
        private List<IDBImageStateWrapper> _dbImageStatesList;
        /// <summary>
        /// One counter serves every record kind, so an image and a path can never share an id
        /// within this instance.
        /// </summary>
        private int _lastID = 100;

        /// <summary>
        /// Flag that indicates whether instance of database manager is fake or not.
        /// </summary>
        public bool IsFake { get => true; }

        /// <summary>
        /// Generates a new sequential ID
        /// </summary>
        /// <returns></returns>
        private int GenID()
        {
            // Increment's return value is used, so under concurrent calls each caller gets its own
            // id. Ids start at 101, because the field starts at 100 and is incremented first.
            return Interlocked.Increment(ref _lastID);
        }

        /// <summary>
        /// Every new image gets its own attributes object with Trash set to false, so an image's
        /// UserAttributes is never null right after AddImageSync.
        /// </summary>
        private DBUserImgAttribWrapper CreateBlankDBUserImgAttribWrapper()
        {
            return new DBUserImgAttribWrapper()
            {
                Trash = false
            };
        }

        [InjectionConstructor]
        public DBManagerFake(DAMController damController)
        {
            _damController = damController.OrThrowIfNull(nameof(damController));

            _usedIDsList = new List<int>();

            _pathsList = new List<DBPathWrapper>();

            _dbImagesList = new List<IDBImageWrapper>();

            _volumesList = new List<DBVolumeWrapper>();
            // create root volume
            DBVolumeWrapper rootVolume = new DBVolumeWrapper();
            // The root volume's id is set by hand instead of coming from GenID. GenID starts at
            // 101, so it can't produce a duplicate of this id.
            rootVolume.Id = 1;
            _volumesList.Add(rootVolume);

            _dbImageStatesList = new List<IDBImageStateWrapper>();
            // create root state
            DBImageStateWrapper state = new DBImageStateWrapper();
            // This is the first GenID call, so the root state gets id 101. The first image, path
            // or volume added afterwards gets 102.
            state.Id = GenID();
            state.Guid = System.Guid.NewGuid().ToString();
            state.Name = "Orignal Image";
            _dbImageStatesList.Add(state);
        }

        #region Properties

        public DAMController DAMController
        {
            get => _damController;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null, so callers must handle a missing folder result.
        /// </summary>
        public DBCoreWinWrapper.DBFolderWithPath AddFolderSync(string name, long id, OSPath osPath, VolumeModel volume)
        {
            return null;
        }
        /// <summary>
        /// Builds the image record from the arguments with a fresh id and GUID, stores it, and
        /// returns that same object. Later changes made through the returned object are therefore
        /// seen in GetImagesSync.
        /// </summary>
        public IDBImageWrapper AddImageSync(AddNewImageArgs addImageArgs)
        {
            DBImageWrapper image = new DBImageWrapper();
            image.Id = GenID();
            image.Guid = System.Guid.NewGuid().ToString();
            image.FileName = addImageArgs.FileName;
            // addImageArgs.PathModel must not be null. Otherwise this line throws a
            // NullReferenceException before anything is stored.
            image.PathId = addImageArgs.PathModel.Id;
            image.FileSize = addImageArgs.FileSize;
            image.Height = addImageArgs.Height;
            image.Width = addImageArgs.Width;
            image.ImportDate = addImageArgs.UnixImportDate;
            image.ExivAttributes = addImageArgs.ExivAttributes;
            image.ImportIndex = addImageArgs.ImportIndex;
            image.ModificationDate = addImageArgs.ImportIndex;
            image.UserAttributes = CreateBlankDBUserImgAttribWrapper();

            // The image is stored without any check for an existing file name or path. Adding the
            // same arguments twice gives two records with different ids.
            _dbImagesList.Add(image);
            return image;
        }
        public Task<IDBImageWrapper> AddImageAsync(AddNewImageArgs addImageArgs)
        {
            // The work runs synchronously on the caller's thread, and the returned task has
            // already completed.
            return Task.FromResult(AddImageSync(addImageArgs));
        }

        public Task<bool> AddImageToCollectionAsync(IDBImageWrapper dbImage, DBFilterWrapper collection)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// A null volume is stored as VolumeId 0. Paths are not checked for duplicates, so adding
        /// the same path twice gives two records, and the lookups by path return the earlier one.
        /// </summary>
        public DBPathWrapper AddPath(OSPath relativePath, VolumeModel volume)
        {
            DBPathWrapper path = new DBPathWrapper()
            {
                Id = GenID(),
                Path = relativePath,
                VolumeId = volume?.VolumeId ?? 0
            };
            _pathsList.Add(path);
            return path;
        }

        /// <summary>
        /// Does the same as AddPath, but returns the path in an already completed task.
        /// </summary>
        public Task<DBPathWrapper> AddPathAsync(OSPath relativePath, VolumeModel volume)
        {
            DBPathWrapper path = new DBPathWrapper()
            {
                Id = GenID(),
                Path = relativePath,
                VolumeId = volume?.VolumeId ?? 0
            };
            _pathsList.Add(path);
            return Task.FromResult(path);
        }

        public void AddPreview(string fullPath, string previewId, string imageGuid, int width, int type, long fileSize)
        {
        }

        /// <summary>
        /// The guid is not checked for duplicates, so the same guid can appear on several volumes,
        /// each with its own generated id.
        /// </summary>
        public DBVolumeWrapper AddVolume(string guid, string info)
        {
            DBVolumeWrapper volume = new DBVolumeWrapper()
            {
                Id = GenID(),
                Guid = guid,
                Info = info
            };
            _volumesList.Add(volume);
            return volume;
        }

        public void BackupCatalog(string path)
        {
        }

        public void ClearDanglingRecords()
        {
        }

        /// <summary>
        /// Always reports that the secondary database is not empty.
        /// </summary>
        public Task<bool> GetIsSecondaryDBEmptyAsync()
        {
            return Task.FromResult(false);
        }

        public bool BindStateWithResources(IDBImageStateWrapper state, IEnumerable<OSPath> paths)
        {
            return true;
        }

        public Task<bool> BindStateWithResourcesFromBaseStateIDAsync(IDBImageStateWrapper state, long baseStateId)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Reports success without opening or checking either file path.
        /// </summary>
        public OpenCatalogResult LoadInitialCatalog(string catalogFilePath, string previewCatalogFilePath)
        {
            return new OpenCatalogResult(true, string.Empty);
        }

        /// <summary>
        /// Reports success without switching to anything, so later calls still work on the same
        /// in-memory lists.
        /// </summary>
        public OpenCatalogResult ChangeCatalog(string catalogFilePath, string previewCatalogFilePath)
        {
            return new OpenCatalogResult(true, string.Empty);
        }

        public void ChangeImagesFolderSync(IReadOnlyCollection<IDAMImageModel> images, FolderPathModel destinationFolderPath)
        {
        }

        public void ChangeImagesFolder(IReadOnlyCollection<IDAMImageModel> images, FolderPathModel destinationFolderPath)
        {
        }

        public bool ChangeParentFolder(DBRefFolderWrapper dbFolder, DBRefFolderWrapper parentFolder)
        {
            return true;
        }

        public void ClearDanglingPaths()
        {
        }

        public void ClearDanglingResources()
        {
        }

        public void ClearDanglingStates()
        {
        }

        /// <summary>
        /// Returns null, and nothing is added to the image list.
        /// </summary>
        public IDBImageWrapper CopyImage(IDAMImageModel image, string destFilePath, FolderNodeModel destinationFolder)
        {
            return null;
        }

        public DBFilterWrapper CreateCollectionSync(string name, long id)
        {
            return null;
        }

        /// <summary>
        /// Runs CreateImageState synchronously and wraps the result in a completed task.
        /// </summary>
        public Task<IDBImageStateWrapper> CreateImageStateAsync(HistoryStepInfo step)
        {
            return Task.FromResult(CreateImageState(step));
        }
        /// <summary>
        /// Removes duplicates by GUID. If a state with step.Guid already exists, it is returned
        /// unchanged, even when the step's name, hash or crop data differ. For example, two steps
        /// with the same Guid give one stored state, and both calls return that object.
        /// </summary>
        private IDBImageStateWrapper CreateImageState(HistoryStepInfo step)
        {
            IDBImageStateWrapper state = _dbImageStatesList.FirstOrDefault(dbState => dbState.Guid == step.Guid);
            if (state == null)
            {
                state = new DBImageStateWrapper();
                ((DBImageStateWrapper)state).Id = GenID();
                state.Guid = step.Guid;
                state.Name = step.StepName;
                state.Hash = step.Hash;
                state.IsOriginal = step.IsOriginal;
                // A null crop node is stored as an empty string, so CropInfo is never null for
                // states created here.
                state.CropInfo = !string.IsNullOrEmpty(step.SerializedCropNode) ? step.SerializedCropNode : "";
                _dbImageStatesList.Add(state);
            }
            return state;
        }

        /// <summary>
        /// Unlike CreateImageState, this overload does not look for an existing GUID. Calling it
        /// twice with one guid stores two states with different ids, and null data or hash is
        /// stored as an empty string.
        /// </summary>
        public Task<IDBImageStateWrapper> CreateImageStateAsync(string guid, string name, string data, string hash, bool isOriginal, string cropInfo, long imageOrientation)
        {
            IDBImageStateWrapper state = new DBImageStateWrapper();
            ((DBImageStateWrapper)state).Id = GenID();
            state.Guid = guid;
            state.Name = name;
            state.Data = data ?? string.Empty;
            state.Hash = hash ?? string.Empty;
            state.IsOriginal = isOriginal;
            state.CropInfo = !string.IsNullOrEmpty(cropInfo) ? cropInfo : "";
            state.ImageOrientation = imageOrientation;
            _dbImageStatesList.Add(state);
            return Task.FromResult(state);
        }

        /// <summary>
        /// An empty steps list returns null and leaves the stored states untouched. A null list
        /// throws from Any before anything is cleared.
        /// </summary>
        public List<IDBImageStateWrapper> CreateImageStates(List<HistoryStepInfo> steps)
        {
            if (!steps.Any())
            {
                return null;
            }
            // The clear must come before the loop. The duplicate check in CreateImageState then
            // only sees states from this batch. It also removes the root state made by the
            // constructor and all earlier states.
            _dbImageStatesList.Clear();

            List<IDBImageStateWrapper> result = new List<IDBImageStateWrapper>();
            // The results keep the order of steps. A repeated Guid adds the same state object
            // again, so the result can hold more entries than the stored list.
            steps.ForEach(x =>
            {
                result.Add(CreateImageState(x));
            });

            return result;
        }

        /// <summary>
        /// Empties the lists in place, so lists already returned by getters become empty too. The
        /// id counter is not reset, so ids made after Dispose continue from the last value.
        /// </summary>
        public void Dispose()
        {
            _usedIDsList?.Clear();
            _dbImagesList?.Clear();
            _dbImageStatesList?.Clear();
            _volumesList?.Clear();
            _pathsList?.Clear();
        }

        public void AddFavoriteAlias(DBBaseEntity dbBaseEntity, DBFavoriteAliasWrapper favoriteAlias)
        {
        }

        public void RemoveFavoriteAlias(DBBaseEntity dbBaseEntity, DBFavoriteAliasWrapper favoriteAlias)
        {
        }

        public void UpdateFavoriteAlias(DBFavoriteAliasWrapper dbFilterFavoriteAlias)
        {
        }

        /// <summary>
        /// Returns a new empty list on every call. Adding to it changes nothing stored.
        /// </summary>
        public ICollection<DBFavoriteAliasWrapper> GetAllFavoriteAliases()
        {
            return new List<DBFavoriteAliasWrapper>();
        }

        public void NormalizeFavoriteAliasesTable(NormalizeTableType tableType)
        {
        }

        public Task<List<IDBImageWrapper>> GetAllImagesAsync()
        {
            return Task.FromResult(new List<IDBImageWrapper>());
        }

        public List<IDBImageStateWrapper> GetDanglingImageStates()
        {
            return new List<IDBImageStateWrapper>();
        }

        /// <summary>
        /// Always returns -1, whatever catalog path is given.
        /// </summary>
        public int GetDBMajorVersion(string catalogPath)
        {
            return -1;
        }

        public Task<DBSmartFilterWrapper> GetSmartFilterAsync(DefaultSmartFiltersEnum type)
        {
            return Task.FromResult((DBSmartFilterWrapper)null);
        }

        public bool SetDBMajorVersion(string catalogPath)
        {
            return true;
        }

        public void FetchImageAttributes(IDBImageWrapper dbImage)
        {

        }

        public void FetchImagesAttributes(List<IDBImageWrapper> dbImages)
        {

        }

        /// <summary>
        /// Returns the internal list itself, not a copy. Adding to or removing from it changes what
        /// the path lookups find.
        /// </summary>
        public List<DBPathWrapper> GetAllPaths()
        {
            return _pathsList;
        }

        public long GetAllPreviewsSize()
        {
            return 0;
        }

        public Task<bool> GetChildCollectionsAsync(CollectionNodeModel collection)
        {
            return Task.FromResult(true);
        }

        public Task<List<DBSmartFilterWrapper>> GetChildSmartFiltersAsync(SmartFilterNodeModel smartFilter)
        {
            return Task.FromResult(new List<DBSmartFilterWrapper>());
        }

        public List<IDBImageWrapper> GetCollectionImagesSync(DBFilterWrapper parent)
        {
            return null;
        }

        /// <summary>
        /// Uses the image's CurrentState when it is set. Otherwise it takes the first state the
        /// image reports. The result is null when the image reports null or no states.
        /// </summary>
        public async Task<IDBImageStateWrapper> GetCurrentImageStateAsync(IDAMImageModel image)
        {
            IDBImageStateWrapper state = image.CurrentState;
            if (state == null)
            {
                var states = await image.GetImageStatesAsync();
                state = states?.FirstOrDefault();
            }
            return state;
        }

        public Task<bool> SetCurrentImagesStateAsync(List<IDAMImageModel> images)
        {
            return Task.FromResult(true);
        }

        public Task<DBImportInformationWrapper> GetCurrentImportInfoAsync()
        {
            // Both values passed to the import info are zero.
            return Task.FromResult(new DBImportInformationWrapper(0, 0));
        }

        public List<DBResourceWrapper> GetDanglingResources()
        {
            return null;
        }
        /// <summary>
        /// parentFolder is ignored, and every stored image is returned whatever folder is asked
        /// for. The list is the internal one, not a copy.
        /// </summary>
        public List<IDBImageWrapper> GetImagesSync(DBRefFolderWrapper parentFolder)
        {
            return _dbImagesList;
        }

        public List<IDBImageWrapper> GetImagesForPathSync(DBPathWrapper path)
        {
            return null;
        }

        public List<IDBImageWrapper> GetOpenedImagesForRootPathSync(OSPath rootFolderPath, long volumeId)
        {
            return null;
        }

        /// <summary>
        /// The image argument is ignored, and every image gets the same shared state list. After
        /// CreateImageStates, that list holds only the latest batch.
        /// </summary>
        public async Task<List<IDBImageStateWrapper>> GetImageStatesAsync(IDAMImageModel image)
        {
            return await Task.FromResult(_dbImageStatesList);
        }

        public Task<IDBImageWrapper> GetImageAsync(string fullPath, FolderPathModel directoryPath)
        {
            return Task.FromResult((IDBImageWrapper)null);
        }

        public List<DBPreviewWrapper> GetOldestPreview(int countPreview)
        {
            return new List<DBPreviewWrapper>();
        }

        /// <summary>
        /// Returns a completed task holding null when no stored path has this id.
        /// </summary>
        public Task<DBPathWrapper> GetPathAsync(long id)
        {
            return Task.FromResult(_pathsList.FirstOrDefault(x => x.Id == id));
        }

        /// <summary>
        /// A match needs both the volume id and the WinPath text to be equal. Without a match the
        /// result is -1. Paths added with a null volume have VolumeId 0, so only a volume whose
        /// VolumeId is 0 finds them. A null volume throws as soon as one stored path is checked.
        /// </summary>
        public long GetPathId(OSPath relativePath, VolumeModel volume)
        {
            return _pathsList.FirstOrDefault(x => x.VolumeId == volume.VolumeId && x.Path.WinPath == relativePath.WinPath)?.Id ?? -1;
        }

        /// <summary>
        /// Uses the same matching and -1 fallback as GetPathId, and returns the result in a
        /// completed task.
        /// </summary>
        public Task<long> GetPathIdAsync(OSPath relativePath, VolumeModel volume)
        {
            return Task.FromResult(_pathsList.FirstOrDefault(x => x.VolumeId == volume.VolumeId && x.Path.WinPath == relativePath.WinPath)?.Id ?? -1);
        }

        public List<string> GetPaths()
        {
            return null;
        }

        public List<IDBImageWrapper> GetRecentlyAddedImagesSync(DBImageSelectWrapper query)
        {
            return null;
        }

        public DBResourceWrapper GetResourceByPath(string path)
        {
            return null;
        }

        public List<DBResourceWrapper> GetResourcesByHistoryState(IDBImageStateWrapper state)
        {
            return null;
        }

        public Task<List<DBResourceWrapper>> GetResourcesByHistoryStateIDAsync(long stateId)
        {
            return Task.FromResult((List<DBResourceWrapper>)null);
        }

        public Task<DBFilterWrapper> GetRootCollectionAsync()
        {
            return Task.FromResult((DBFilterWrapper)null);
        }

        public Task<DBRefFolderWrapper> GetRootFolderAsync()
        {
            return Task.FromResult((DBRefFolderWrapper)null);
        }

        public Task<List<DBRefFolderWrapper>> GetAllRefFoldersAsync()
        {
            return Task.FromResult((List<DBRefFolderWrapper>)null);
        }

        public Task<DBImageSelectWrapper> GetSmartFilterQueryAsync(DBSmartFilterWrapper smartFilter)
        {
            return Task.FromResult((DBImageSelectWrapper)null);
        }

        /// <summary>
        /// Returns the internal list, which always starts with the root volume of id 1 until
        /// Dispose clears it.
        /// </summary>
        public List<DBVolumeWrapper> GetVolumes()
        {
            return _volumesList;
        }

        public void RemoveCollection(DBFilterWrapper dbCollection)
        {
        }

        public void RemoveFolder(DBRefFolderWrapper dbFolder, List<IDBImageWrapper> dbImages = null)
        {
        }

        public void RemoveImages(List<IDBImageWrapper> dbImages)
        {
        }

        public void RemoveImageFromCollection(IDBImageWrapper dbImage, DBFilterWrapper collection)
        {
        }

        public void RemovePreview(DBPreviewWrapper dBPreviewWrapper)
        {
        }

        public void RemoveResource(DBResourceWrapper resource)
        {
        }

        public DBRefFolderTreeWrapper RenameFolder(FolderNodeModel folderModel, DBVolumeWrapper newVolume, OSPath newName)
        {
            return null;
        }

        /// <summary>
        /// Reports success without changing any stored path record.
        /// </summary>
        public bool RenamePath(FolderPathModel folderPathModel, DBVolumeWrapper newVolume, OSPath newName)
        {
            return true;
        }

        public void RenameImage(IDAMImageModel imageModel, string newFileName)
        {
        }

        public void UpdateImagesAttributes(List<IDBUserImgAttribWrapper> imagesAttributes)
        {
        }

        public void SetImageAttributes(IDBImageWrapper image, IDBUserImgAttribWrapper imageAttributes)
        {
        }

        public void SetImagesAttributes<T>(List<IDBUserImgAttribWrapper> imagesAttributes, IAttributeValue<T> attribute)
        {
        }

        public void SetImagesAttributesSync<T>(List<IDBUserImgAttribWrapper> imagesAttributes, IAttributeValue<T> attribute)
        {
        }

        public void SetImageCurrentState(IDBImageStateWrapper state, IDAMImageModel image)
        {
        }

        public Task<bool> SetImagesStatesWithCurrentAsync(IDAMImageModel[] images)
        {
            return Task.FromResult(true);
        }

        public void SetImageStates(IDAMImageModel image, List<IDBImageStateWrapper> states)
        {
        }

        public void SetImagesStates(List<IDAMImageModel> images)
        {
        }

        public void UpdateCollection(DBFilterWrapper dbCollection)
        {
        }

        public void UpdateIsImagesInQuery(IReadOnlyCollection<IDAMImageModel> images, SmartFilterNodeModel smartFilterModel)
        {
        }

        public void UpdatePreviewDate(string previewId)
        {
        }

        /// <summary>
        /// Returns null without adding the given images to the stored list.
        /// </summary>
        public List<IDBImageWrapper> AddImagesToFolder(List<AddNewImageArgs> args, DBRefFolderWrapper refFolder, DBPathWrapper path)
        {
            return null;
        }

        public void SetImageMetadata(IDBImageWrapper image, DBExivImgAttribWrapper exivAttributes)
        {
        }

        public void SetImagesMetadata(IEnumerable<SetImageExivDTO> imageExifs, SubPriorityEnum priority)
        {
        }

        public void SaveAndFetchTree(IFolderTreeNode pathTree, DBVolumeWrapper volume)
        {
        }

        public void ClearTree(FolderTreeNodeDTO rootNode)
        {
        }

        #endregion
    }
}
