/*
 * Wraps one catalogued image record from the database wrapper, exposing its identity, file
 * location, user attributes (rating, colour, flag, trash, opened) and edit states to the rest of
 * the asset manager. Attribute setters write into the user-attribute wrapper shared with the
 * record and are persisted through the DB manager when they go through
 * SaveImageAttributesToDataBase. Edit states are loaded once into a cached list, and the current
 * state drives the displayed aspect ratio and the ImageFirstlyChanged and ImagesChanged
 * notifications. Notifications go out on two channels: an optional behaviour object set through
 * SetBehavior, and the event group passed to the constructor. Undo support works by storing a
 * memento of the previous state with the operation manager before the current state is replaced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Models.Enhance;
using Sydalin.DAM.Core.Operations.Revertible;
using Sydalin.DAM.Infrastructure;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Infrastructure.Interfaces;
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Common.Core.Models.State;
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.Collections.Interfaces;
using Common.Infrastructure.Enums.FlipRotate;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using ImageOrientationEnum = MiplWrapper.ImageOrientationEnum;
using Common.Infrastructure.Models.FlipRotate;
using Common.Core.Helpers.Files;

namespace Sydalin.DAM.Core.Models
{
    /// <summary>
    /// Acts as a stateful object for undo and redo: SetStateAsync applies a stored DBImageStateDTO
    /// and returns a memento of the state it replaced.
    /// </summary>
    internal class DAMImageModel : IDAMImageModel, IDoubleKey<string, string>, IStatefullObject<DBImageStateDTO>
    {
        /// <summary>
        /// Combined with the folder path's own accessibility in GetIsPathAccessible, and changed
        /// only through UpdateAccessibility.
        /// </summary>
        bool _isImageAccessible = true;
        private readonly IExifLoader _exifLoader;
        private readonly IOperationManager _operationManager;
        private readonly IDBManager _dbManager;
        /// <summary>
        /// Its token is handed to every DBImageStateDTO built here for undo mementos.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Pair of the database Guid and a file-system identifier computed from the path, size,
        /// creation date and lost flag; recomputed by RefreshKey.
        /// </summary>
        public (string, string) Key { get; private set; }
        public IDBImageWrapper DBImage { get; }
        /// <summary>
        /// Starts at -1 until a loader assigns a real id.
        /// </summary>
        public long LoaderId { get; set; } = -1;
        private readonly IDAMPathsProvider _pathsProvider;
        private readonly ImagePathModel _path;
        private readonly IDBUserImgAttribWrapper _imageAttributes;
        private readonly ImageModelEventsGroup _imageModelEvents;
        /// <summary>
        /// Lazily filled by GetImageStatesAsync; the same list instance is handed out afterwards,
        /// so adding to a returned list changes this cache.
        /// </summary>
        private List<IDBImageStateWrapper> _states;
        private double _aspectRatio;
        public IRawJpgPairProcessor RawJpgPairProcessor { get; set; }
        public string Guid => DBImage?.Guid ?? string.Empty;
        /// <summary>
        /// Width and Height fall back to 1 when there is no record, so aspect-ratio division cannot
        /// hit zero in that case.
        /// </summary>
        public int Height => DBImage?.Height ?? 1;
        public int Width => DBImage?.Width ?? 1;
        public int ImportIndex => DBImage?.ImportIndex ?? 1;
        public long Size => DBImage?.FileSize ?? 0L;
        private static readonly string[] VideoExtensions = { ".mp4", ".mov", ".m4v", ".avi", ".mts", ".wmv" };
        /// <summary>
        /// GetFileExtension keeps the leading dot, so "clip.MOV" gives ".MOV", lower-cased to
        /// ".mov", which is in the list.
        /// </summary>
        public bool IsVideo => VideoExtensions.Contains(GetFileExtension().ToLowerInvariant());
        public TimeSpan VideoDuration { get; set; }
        public int TutorialId { get; set; }
        private IEnumerable<string> _stateResources;
        public string FileSystemId { get; set; }
        public long Id => DBImage.Id;
        public long PathId => DBImage.PathId;
        public bool IsRemoved { get; private set; }

        /// <summary>
        /// The record stores Unix seconds; a missing record or a value of 0 gives the Unix epoch.
        /// </summary>
        public DateTimeOffset ImportDate => DateTimeOffset.FromUnixTimeSeconds(DBImage?.ImportDate ?? 0L);

        public ImageAttributesModel ImageAttributesModel { get; private set; }

        public IImageModelToDocumentBridge ImageDocumentBridge { get; }

        /// <summary>
        /// The null checks run before anything reads the wrappers; operationManager and
        /// imageDocumentBridge are stored without a check.
        /// </summary>
        internal DAMImageModel(IExifLoader exifLoader, IDBImageWrapper dbImage, IDBManager dbManager, IOperationManager operationManager, 
            IImageModelToDocumentBridge imageDocumentBridge, FolderPathModel folderPathModel, IDAMPathsProvider pathsProvider, ImageModelEventsGroup imageModelEvents)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _exifLoader = exifLoader.OrThrowIfNull(nameof(exifLoader));
            DBImage = dbImage.OrThrowIfNull(nameof(dbImage));
            _operationManager = operationManager;
            _cancellationTokenSource = new CancellationTokenSource();
            ImageDocumentBridge = imageDocumentBridge;
            _pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
            _imageModelEvents = imageModelEvents.OrThrowIfNull(nameof(imageModelEvents));

            // Both attribute wrappers are created when missing so that _imageAttributes and the
            // ImageAttributesModel built in Init are never null.
            if (DBImage.UserAttributes == null)
            {
                DBImage.UserAttributes = new DBUserImgAttribWrapper();
            }

            if (DBImage.ExivAttributes == null)
            {
                DBImage.ExivAttributes = new DBExivImgAttribWrapper();
            }

            // An alias, not a copy: rating, flag, trash and similar setters write straight into
            // DBImage.UserAttributes.
            _imageAttributes = DBImage.UserAttributes;

            _path = new ImagePathModel(folderPathModel, dbImage);
            // _path has to be built first because the file identifier is computed from its
            // PathToFile.
            FileSystemId = GetFileIdentifier();
            Key = (Guid, FileSystemId);
            Init();
        }

        /// <summary>
        /// Call after the file path, size, creation date or lost flag change so that the key
        /// matches the file again.
        /// </summary>
        public void RefreshKey()
        {
            FileSystemId = GetFileIdentifier();
            Key = (Guid, FileSystemId);
        }

        public bool GetIsImageExist()
        {
            return FileOperationsHelper.IsFileExist(GetImagePath());
        }

        /// <summary>
        /// True only when both the folder path and this image are reachable.
        /// </summary>
        public bool GetIsPathAccessible()
        {
            return _path.IsAccessible && _isImageAccessible;
        }

        public ImagePathModel GetPath()
        {
            return _path;
        }

        public RawJpgType RawJpgType { get; private set; }
        public void SetRawJpgType(RawJpgType rawJpgType)
        {
            RawJpgType = rawJpgType;
            _imageModelBehavior?.RawJpgTypeChanged(rawJpgType);
        }

        /// <summary>
        /// When the OriginalPath attribute holds a document image name, the file is looked up under
        /// the application resource folder instead of the catalogued location.
        /// </summary>
        public string GetImagePath()
        {
            if (string.IsNullOrEmpty(DocumentImageFileName))
            {
                return _path.PathToFile;
            }

            return Path.Combine(_pathsProvider.GetAppResourcePath(), DocumentImageFileName);
        }

        /// <summary>
        /// False when no state has been set or the current state is the original one.
        /// </summary>
        public bool GetImageWasEdited()
        {
            return CurrentState != null && !IsOriginalState;
        }

        public void SetImagePreview(IImagePreviewDataModel args)
        {
            _imageModelBehavior?.PreviewUpdated(args);
        }

        public void RenameInUI() { }
        
        public void Rename(string newFileName)
        {
            _dbManager.RenameImage(this, newFileName);
        }
        
        public void SetMarkedToDelete(bool isRemoved)
        {
            IsRemoved = isRemoved;
        }

        public void RaiseImageSelected()
        {
            _imageModelBehavior?.ImageSelected();
        }

        public void RaiseImageMultiSelected()
        {
            _imageModelBehavior?.ImageMultiSelected();
        }

        public void RaiseImageUnselected()
        {
            _imageModelBehavior?.ImageUnselected();
        }

        public void ShowInExplorer()
        {
            CommonHelper.ShowInExplorer(GetPath().PathToFile);
        }

        public string GetFileName()
        {
            try
            {
                return DBImage.FileName ?? string.Empty;
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
                return String.Empty;
            }
        }

        /// <summary>
        /// Errors while reading the name are logged and turn into an empty extension instead of an
        /// exception.
        /// </summary>
        public string GetFileExtension()
        {
            string fileExtension = default;
            try
            {
                fileExtension = Path.GetExtension(GetFileName());
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
            }
            return fileExtension ?? string.Empty;
        }

        /// <summary>
        /// Uses the path model's file name; "Photo.JPG" gives "photo" and "jpg", while "README"
        /// gives "README" unchanged and an empty extension. Returns false only when an exception is
        /// caught, leaving both outputs null.
        /// </summary>
        public bool GetFileNameAndExtension(out string fileName, out string extension)
        {
            fileName = default;
            extension = default;

            try
            {
                var name = _path.FileName;

                var dotIndex = name.LastIndexOf('.');
                if (dotIndex == -1)
                {
                    fileName = name;
                    extension = string.Empty;
                }
                else
                {
                    fileName = name.Substring(0, dotIndex).ToLowerInvariant();
                    extension = name.Substring(dotIndex + 1).ToLowerInvariant();
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Persists the whole merged list and stamps the edit time, even when nothing new was
        /// added.
        /// </summary>
        public void AddStates(List<IDBImageStateWrapper> imageStates)
        {
            // The filter is lazy and rechecks States as AddRange inserts each item, so a Guid
            // repeated inside imageStates is added only once.
            var newStates = imageStates.Where(imst => States.All(st => st.Guid != imst.Guid));

            States.AddRange(newStates);
            _dbManager.SetImageStates(this, States.ToList());
            SetLastEditTimestamp();
        }

        /// <summary>
        /// A state whose Guid is already known is not added again, but it still becomes the current
        /// state.
        /// </summary>
        public async Task AddStateAsync(ImageStateArgs imageStateArgs)
        {
            imageStateArgs = imageStateArgs.OrThrowIfNull(nameof(imageStateArgs));
            var newState = imageStateArgs.State;

            if (newState == null)
            {
                return;
            }

            var states = await GetImageStatesAsync().ConfigureAwait(false);
            if (states.All(x=>x.Guid != newState.Guid))
            {
                // Adds to the cached list itself, so the following GetImageStatesAsync call
                // returns the list that now includes the new state.
                states.Add(newState);
                if (imageStateArgs.SaveToDB)
                {
                    _dbManager.SetImageStates(this, await GetImageStatesAsync());
                }

                SetLastEditTimestamp();
            }

            await SetCurrentStateAsync(imageStateArgs).ConfigureAwait(false);
        }

        public async Task<bool> CanAddState(ImageStateArgs imageStateArgs)
        {
            var newState = imageStateArgs?.State;
            var states = await GetImageStatesAsync().ConfigureAwait(false);

            // We can add only if new state is not null and not present on current image
            return newState != null && states.All(x => x.Guid != newState.Guid);
        }

        /// <summary>
        /// The order matters: the new state is persisted, the old one is recorded for undo, and
        /// only then is CurrentState replaced, followed by aspect-ratio and change notifications.
        /// </summary>
        public async Task SetCurrentStateAsync(ImageStateArgs imageStateArgs)
        {
            imageStateArgs = imageStateArgs.OrThrowIfNull(nameof(imageStateArgs));

            // Returns at once when the Guids match, which includes the case where both the current
            // and the requested state are null.
            if (CurrentState?.Guid == imageStateArgs.State?.Guid)
            {
                return;
            }

            IDBImageStateWrapper newState = imageStateArgs.State;

            // Initial state loads and calls that do not ask to save skip the database write.
            if (newState != null && !imageStateArgs.IsInitialStateSet && imageStateArgs.SaveToDB)
            {
                _dbManager.SetImageCurrentState(newState, this);
            }

            // Create ChangeDAMImageStateOperation for undo/redo functionality
            if (imageStateArgs.AddToOperations && CurrentState != null)
            {
                // Must run before CurrentState is overwritten, because it builds the undo memento
                // from the current value.
                await SaveImageStateAsync().ConfigureAwait(false);
            }

            // Worked out before the assignment because IsOriginalState reads CurrentState; it is
            // true only when leaving an original or empty state outside an initial load.
            var isImageFirstlyChanged = !imageStateArgs.IsInitialStateSet && IsOriginalState;

            CurrentState = newState;

            if (isImageFirstlyChanged)
            {
                _imageModelEvents.ImageFirstlyChanged.Push(this);
            }

            // A null state recomputes the ratio from the stored width and height with no
            // orientation applied.
            SetAspectRatio(CurrentState);

            RaiseImageStateChanged(imageStateArgs.IsInitialStateSet);
        }

        /// <summary>
        /// Completes before returning, so the caller reads the new state right after.
        /// </summary>
        public void SetCurrentState(ImageStateArgs imageStateArgs)
        {
            // Blocks the calling thread until the asynchronous version finishes.
            SetCurrentStateAsync(imageStateArgs).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Keeps the resource names of the state set next (plug-in mode).
        /// </summary>
        public void SetStateResources(IEnumerable<string> resources)
        {
            _stateResources = resources;
        }

        /// <summary>
        /// Notifies only on a real change; the new rating is written into the user attributes but
        /// is not saved to the database here.
        /// </summary>
        public void SetRating(int rating)
        {
            if (Rating != rating)
            {
                Rating = rating;
                RaiseRatingUpdated(rating);
            }
        }

        /// <summary>
        /// Only the in-memory attribute changes here, with no database write and no notification,
        /// and the same holds for SetIsLost.
        /// </summary>
        public void SetTrashed(bool isTrashed)
        {
            if (IsTrashed != isTrashed)
            {
                IsTrashed = isTrashed;
            }
        }

        public void SetIsLost(bool isLost)
        {
            if (IsLost != isLost)
            {
                IsLost = isLost;
            }
        }


        public void SetColorType(ImageColorType imageColorType)
        {
            if (ColorType != imageColorType)
            {
                ColorType = imageColorType;
                RaiseColorUpdated(imageColorType);
            }
        }

        public void SetImageFlag(ImageFlagType imageFlag)
        {
            if (ImageFlag != imageFlag)
            {
                ImageFlag = imageFlag;
                RaiseFlagUpdated(imageFlag);
            }
        }


        public void Copy(string destinationDirectory, out string copiedFilePath)
        {
            var copiedFileName = Path.Combine(destinationDirectory, GetFileName());
            FileOperationsHelper.CopyFile(_path.PathToFile, copiedFileName, out copiedFilePath);
        }

        /// <summary>
        /// A repeated value is ignored; otherwise the attributes are saved, and raiseImageChanged
        /// set to false suppresses the ImagesChanged push.
        /// </summary>
        public void SetOpened(bool opened, bool raiseImageChanged = true)
        {
            if (_imageAttributes.Opened == opened)
            {
                return;
            }

            _imageAttributes.Opened = opened;
            SaveImageAttributesToDataBase(_imageAttributes);

            if (raiseImageChanged)
            {
                RaiseImageChanged();
            }
        }

        /// <summary>
        /// Changing this also changes GetImagePath, since DocumentImageFileName reads the same
        /// attribute.
        /// </summary>
        public void SetImageOriginalPath(string imageOriginalPath)
        {
            if (_imageAttributes.OriginalPath == imageOriginalPath)
            {
                return;
            }

            _imageAttributes.OriginalPath = imageOriginalPath;
            SaveImageAttributesToDataBase(_imageAttributes);
            RaiseImageChanged();
        }

        /// <summary>
        /// Returns a memento of the state being replaced so that the caller can undo this change.
        /// </summary>
        public async Task<IMemento<DBImageStateDTO>> SetStateAsync(IMemento<DBImageStateDTO> state)
        {
            var dto = state.GetData();
            // When no state has been set, the first stored state stands in as the old one, which
            // may be null if the image has none.
            var imageState = CurrentState ?? (await _dbManager.GetImageStatesAsync(this).ConfigureAwait(false)).FirstOrDefault();
            var oldState = new Memento<DBImageStateDTO>(new DBImageStateDTO(imageState, _cancellationTokenSource.Token));

            var imageStateArgs = new ImageStateArgs(dto.ImageStateWrapper, false);
            await SetCurrentStateAsync(imageStateArgs).ConfigureAwait(false);

            return oldState;
        }

        /// <summary>
        /// Reads EXIF data straight from the file, updates the attributes model and the non-zero
        /// dimensions, then saves the metadata; a missing file or no data leaves everything as it
        /// was.
        /// </summary>
        public void FillImageMetadata()
        {
            if (GetIsImageExist())
            {
                var imageFilePath = GetImagePath();
                var exifData = _exifLoader.ReadMetadata(imageFilePath);

                if (exifData != null)
                {
                    ImageAttributesModel.FillMetadata(exifData);
                    UpdateImageSize(exifData.Width, exifData.Height);
                    _dbManager.SetImageMetadata(DBImage, ImageAttributesModel.ExivAttributes);
                }
            }
        }

        /// <summary>
        /// Same flow as FillImageMetadata, but the metadata is read through ExivAttributesHelper
        /// from a FileInfo.
        /// </summary>
        public void ReloadImageMetadata()
        {
            if (GetIsImageExist())
            {
                var fileInfo = new FileInfo(GetImagePath());
                var dbExivImgAttribWrapper = ExivAttributesHelper.GetImageMetadataDTO(_exifLoader, fileInfo);

                if (dbExivImgAttribWrapper != null)
                {
                    ImageAttributesModel.FillMetadata(dbExivImgAttribWrapper.Attributes);
                    UpdateImageSize(dbExivImgAttribWrapper.Width, dbExivImgAttribWrapper.Height);
                    _dbManager.SetImageMetadata(DBImage, ImageAttributesModel.ExivAttributes);
                }
            }
        }

        /// <summary>
        /// Asks the pair processor for the opposite member of a RAW+JPG pair: a Jpg image looks for
        /// Raw, and any other non-None type looks for Jpg.
        /// </summary>
        public bool TryGetBoundImage(out IDAMImageModel boundImageModel)
        {
            boundImageModel = default;
            var result = false;

            if (RawJpgType != RawJpgType.None)
            {
                var neededBoundType = RawJpgType == RawJpgType.Jpg ? RawJpgType.Raw : RawJpgType.Jpg;
                result = RawJpgPairProcessor?.TryGetBoundImage(this, neededBoundType, out boundImageModel) ?? false;
            }

            // Success requires both a true result from the processor and a non-null image.
            return result && boundImageModel != null;
        }

        /// <summary>
        /// Lets the caller pick the wanted type; this overload does not check this image's own
        /// RawJpgType.
        /// </summary>
        public bool TryGetBoundImage(RawJpgType neededBoundType, out IDAMImageModel boundImageModel)
        {
            boundImageModel = default;
            return (RawJpgPairProcessor?.TryGetBoundImage(this, neededBoundType, out boundImageModel) ?? false) &&
                   boundImageModel != null;
        }

        public void UpdateAccessibility(bool isAccessible)
        {
            _isImageAccessible = isAccessible;
            _imageModelBehavior?.AccessibilityChanged(isAccessible);
        }

        /// <summary>
        /// Runs at the end of the constructor, after the attribute wrappers and the path exist.
        /// </summary>
        private void Init()
        {
            SetAspectRatio();
            ImageAttributesModel = new ImageAttributesModel(DBImage.ExivAttributes, _path);
        }

        /// <summary>
        /// An initial state load updates the behaviour but does not push ImagesChanged.
        /// </summary>
        private void RaiseImageStateChanged(bool isInitialStateSet = false)
        {
            _imageModelBehavior?.ImageStateChanged();
            if (!isInitialStateSet)
            {
                RaiseImageChanged();
            }
        }

        /// <summary>
        /// The first call loads the states from the database and caches the list; later calls reuse
        /// it without a database query.
        /// </summary>
        public async ValueTask<List<IDBImageStateWrapper>> GetImageStatesAsync() => _states ?? (_states = await _dbManager.GetImageStatesAsync(this).ConfigureAwait(false));

        /// <summary>
        /// For importing purposes only - use <see cref="GetImageStatesAsync"/> instead
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public List<IDBImageStateWrapper> States { get => GetImageStatesAsync().Result; set => _states = value; }

        public IDBImageStateWrapper CurrentState { get; private set; }

        public bool IsOpened => _imageAttributes.Opened;

        public DateTime CaptureTime => ImageAttributesModel.GetImageDateTime();

        public int Rating
        {
            get => _imageAttributes.Rating;
            private set => _imageAttributes.Rating = value;
        }

        public ImageColorType ColorType
        {
            get => (ImageColorType)_imageAttributes.Color;
            private set => _imageAttributes.Color = (int)value;
        }

        public ImageFlagType ImageFlag
        {
            get => (ImageFlagType)_imageAttributes.Marker;
            private set => _imageAttributes.Marker = (int)value;
        }

        public bool IsTrashed
        {
            get => _imageAttributes.Trash;
            private set => _imageAttributes.Trash = value;
        }

        /// <summary>
        /// An image with no state counts as original.
        /// </summary>
        public bool IsOriginalState => CurrentState is null || CurrentState.IsOriginal;
        
        public bool IsLost
        {
            get => _imageAttributes.IsLost;
            private set => _imageAttributes.IsLost = value;
        }
        
        public long LastEditTimestamp
        {
            get => _imageAttributes.EditDate;
            private set => _imageAttributes.EditDate = value;
        }

        public long TrashedDate
        {
            get => _imageAttributes.TrashedDate;
            private set => _imageAttributes.TrashedDate = value;
        }
        
        private string GetFileIdentifier()
        {
            // The lost flag is passed inverted, so lost images are identified differently from
            // files that are present.
            return CommonHelper.GetFileIdentifier(_path.PathToFile, DBImage.FileSize, DBImage.CreationDate, !_imageAttributes.IsLost);
        }

        public string DocumentImageFileName => _imageAttributes.OriginalPath;

        /// <summary>
        /// Changes smaller than 0.001 are ignored, so 1.5 to 1.5005 neither stores the value nor
        /// raises AspectRatioChanged.
        /// </summary>
        public double AspectRatio
        {
            get => _aspectRatio;
            set
            {
                if (Math.Abs(_aspectRatio - value) > 0.001)
                {
                    _aspectRatio = value;
                    RaiseAspectRatioChanged();
                }
            }
        }

        /// <summary>
        /// A crop stored as a plist string takes priority over the image size; width divided by
        /// height is then corrected for the state's orientation.
        /// </summary>
        private void SetAspectRatio(IDBImageStateWrapper currentState = null)
        {
            var plistCropRectStr = currentState?.CropInfo;

            if (!string.IsNullOrEmpty(plistCropRectStr))
            {
                var plistCropRect = PListHelper.LoadDictionaryNodeFromString(plistCropRectStr);

                var cropRectHeight = plistCropRect.GetValueRealNode("cropRectHeight");
                var cropRectWidht = plistCropRect.GetValueRealNode("cropRectWidht");

                // A crop side of 0.01 or less is treated as missing, and the ratio falls back to
                // 1.
                if (Math.Abs(cropRectWidht) > 0.01 && Math.Abs(cropRectHeight) > 0.01)
                {
                    var aspectRatio = cropRectWidht / cropRectHeight;
                    AspectRatio = ApplyFlipRotate(aspectRatio, currentState?.ImageOrientation);
                }
                else
                {
                    AspectRatio = 1;
                }
            }
            else if (Height != 0 && Width != 0)
            {
                // Example: Width 4000 and Height 3000 give 1.333, which becomes 0.75 when the
                // orientation rotates by 90 or 270 degrees.
                double aspectRatio = (double)Width / Height;
                AspectRatio = ApplyFlipRotate(aspectRatio, currentState?.ImageOrientation);
            }
            else
            {
                AspectRatio = 1;
            }
        }

        /// <summary>
        /// No orientation leaves the ratio as it is; only quarter turns swap the sides, while flips
        /// and 180 degrees keep it.
        /// </summary>
        private double ApplyFlipRotate(double aspectRatio, long? imageOrientation)
        {
            if (!imageOrientation.HasValue)
            {
                return aspectRatio;
            }

            var flipRotate = new FlipRotateInfo();
            flipRotate.SetFlipRotateInfo((ImageOrientationEnum)imageOrientation);

            switch (flipRotate.Angle)
            {
                case RotationAngle.Rotate90:
                case RotationAngle.Rotate270:
                    return 1 / aspectRatio;
            }

            return aspectRatio;
        }

        /// <summary>
        /// Records an undo operation that holds the state about to be replaced, falling back to the
        /// first stored state when none is current.
        /// </summary>
        private async Task SaveImageStateAsync()
        {
            var previousState = new Memento<DBImageStateDTO>(new DBImageStateDTO(CurrentState ?? (await _dbManager.GetImageStatesAsync(this).ConfigureAwait(false)).FirstOrDefault(), _cancellationTokenSource.Token));

            var operation = _operationManager.CreateOperation<ChangeDAMImageStateOperation<DBImageStateDTO, PreviewManager>, DBImageStateDTO, IImageModelToDocumentBridge>(this, previousState, ImageDocumentBridge);
            _operationManager.Add(operation, previousState);
        }

        /// <summary>
        /// Stores the current UTC time as Unix seconds and saves all user attributes together.
        /// </summary>
        private void SetLastEditTimestamp()
        {
            var timestamp = DateTimeHelper.GetUnixTimeSeconds(DateTime.UtcNow);
            LastEditTimestamp = timestamp;
            SaveImageAttributesToDataBase(_imageAttributes);
        }

        private void SaveImageAttributesToDataBase(IDBUserImgAttribWrapper attribWrapper)
        {
            if (attribWrapper != null)
            {
                _dbManager.SetImageAttributes(DBImage, attribWrapper);
            }
        }

        private void RaiseAspectRatioChanged()
        {
            _imageModelBehavior?.AspectRatioChanged();
        }

        #region Raise events

        /// <summary>
        /// The single image is wrapped in an array because the event carries a batch of images.
        /// </summary>
        private void RaiseImageChanged()
        {
            _imageModelEvents.ImagesChanged.Push(new[] { this });
        }

        /// <summary>
        /// Rating, flag and colour changes go both to the optional behaviour and to the shared
        /// event group.
        /// </summary>
        private void RaiseRatingUpdated(int rating)
        {
            _imageModelBehavior?.RatingUpdated(rating);
            _imageModelEvents.RatingUpdated.Push(rating);
        }

        private void RaiseFlagUpdated(ImageFlagType imageFlagType)
        {
            _imageModelBehavior?.FlagUpdated(imageFlagType);
            _imageModelEvents.FlagUpdated.Push(imageFlagType);
        }

        private void RaiseColorUpdated(ImageColorType imageColorType)
        {
            _imageModelBehavior?.ColorUpdated(imageColorType);
            _imageModelEvents.ColorUpdated.Push(imageColorType);
        }
        /// <summary>
        /// Zero values from missing metadata keep the stored dimension.
        /// </summary>
        private void UpdateImageSize(int width, int height)
        {
            if (width != 0)
            {
                DBImage.Width = width;
            }

            if (height != 0)
            {
                DBImage.Height = height;
            }
        }

        #endregion
        public void SetTrashedDate(long trashedDateTimeStamp)
        {
            TrashedDate = trashedDateTimeStamp;
        }

        /// <summary>
        /// Until a behaviour is set, every _imageModelBehavior call is skipped through its null
        /// checks.
        /// </summary>
        public void SetBehavior(IDAMImageModelBehavior behavior)
        {
            _imageModelBehavior = behavior;
        }

        private IDAMImageModelBehavior _imageModelBehavior;
    }
}
