/*
 * Describes one catalog image as a model keyed by two strings that carries a DBImageStateDTO state
 * and wraps its database image record. It exposes identity, size, import data, and attributes such
 * as rating, flag, color, trash and lost status, along with RAW/JPG pairing. Its methods read the
 * path and file name, rename, copy, change attributes, manage edit states synchronously or
 * asynchronously, and raise selection events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Collections.Interfaces;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Models
{
    /// <summary>
    /// The two string keys come from IDoubleKey and the saved state type from IStatefullObject, as
    /// given by the generic arguments.
    /// </summary>
    public interface IDAMImageModel :
        IDoubleKey<string, string>,
        IStatefullObject<DBImageStateDTO>
    {
        IDBImageWrapper DBImage { get; }
        string Guid { get; }
        int Height { get; }
        int Width { get; }
        int ImportIndex { get; }
        string FileSystemId { get; }
        long Id { get; }
        long PathId { get; }
        long LoaderId { get; set; }
        bool IsRemoved { get; }
        DateTimeOffset ImportDate { get; }
        ImageAttributesModel ImageAttributesModel { get; }

        IImageModelToDocumentBridge ImageDocumentBridge { get; }
        /// <summary>
        /// Settable, and nothing here ties it to Width and Height; derived from size alone, a 4000
        /// by 3000 image would give 4000 / 3000 ≈ 1.33.
        /// </summary>
        double AspectRatio { get; set; }

        /// <summary>
        /// Marked obsolete; GetImageStatesAsync below returns a list of the same wrapper type
        /// asynchronously.
        /// </summary>
        [Obsolete("Use GetImageStatesAsync")]
        List<IDBImageStateWrapper> States { get; set; }
        IDBImageStateWrapper CurrentState { get; }

        bool IsOpened { get; }
        bool IsTrashed { get; }
        bool IsLost { get; }
        bool IsOriginalState { get; }

        string DocumentImageFileName { get; }
        ImageFlagType ImageFlag { get; }
        ImageColorType ColorType { get; }
        RawJpgType RawJpgType { get; }

        IRawJpgPairProcessor RawJpgPairProcessor { get; set; }

        DateTime CaptureTime { get; }
        int Rating { get; }
        long LastEditTimestamp { get; }
        /// <summary>
        /// A long timestamp set through SetTrashedDate, unlike CaptureTime, which is a DateTime.
        /// </summary>
        long TrashedDate { get; }
        long Size { get; }
        bool IsVideo { get; }
        TimeSpan VideoDuration { get; set; }
        int TutorialId { get; set; }

        bool GetIsImageExist();
        void SetRawJpgType(RawJpgType rawJpgType);

        /// <summary>
        /// Both parts come back through out parameters, and the bool reports whether they were
        /// obtained.
        /// </summary>
        bool GetFileNameAndExtension(out string fileName, out string extension);
        bool GetImageWasEdited();
        string GetFileName();
        string GetFileExtension();
        bool GetIsPathAccessible();
        ImagePathModel GetPath();
        string GetImagePath();
        void SetImagePreview(IImagePreviewDataModel args);

        void RenameInUI();
        void Rename(string newFileName);
        void SetMarkedToDelete(bool isRemoved);

        void RaiseImageSelected();
        void RaiseImageMultiSelected();
        void RaiseImageUnselected();

        void ShowInExplorer();

        void AddStates(List<IDBImageStateWrapper> imageStates);
        Task AddStateAsync(ImageStateArgs imageStateArgs);

        /// <summary>
        /// Lets callers check the state args before AddStateAsync, and the check itself is
        /// asynchronous.
        /// </summary>
        Task<bool> CanAddState(ImageStateArgs imageStateArgs);
        Task SetCurrentStateAsync(ImageStateArgs imageStateArgs);
        void SetCurrentState(ImageStateArgs imageStateArgs);
        void SetStateResources(IEnumerable<string> resources);

        void SetRating(int rating);
        void SetTrashed(bool isTrashed);
        void SetIsLost(bool isLost);
        void SetColorType(ImageColorType imageColorType);
        void SetImageFlag(ImageFlagType imageFlag);

        void Copy(string destinationDirectory, out string copiedFilePath);

        /// <summary>
        /// raiseImageChanged defaults to true, so callers pass false to change the opened flag
        /// without raising the change notification.
        /// </summary>
        void SetOpened(bool opened, bool raiseImageChanged = true);

        void SetImageOriginalPath(string imageOriginalPath);

        void FillImageMetadata();
        void ReloadImageMetadata();

        bool TryGetBoundImage(out IDAMImageModel boundImageModel);

        /// <summary>
        /// This overload names the wanted RawJpgType, like IRawJpgPairProcessor.TryGetBoundImage,
        /// which takes the same kind of argument.
        /// </summary>
        bool TryGetBoundImage(RawJpgType neededBoundType, out IDAMImageModel boundImageModel);

        void UpdateAccessibility(bool isAccessible);

        void SetTrashedDate(long trashedDateTimeStamp);

        void RefreshKey();

        void SetBehavior(IDAMImageModelBehavior eventsListener);


        /// <summary>
        /// Returns a ValueTask, so the result may be ready without allocating a Task; each returned
        /// value should be awaited only once.
        /// </summary>
        ValueTask<List<IDBImageStateWrapper>> GetImageStatesAsync();
    }
}
