using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using DBCoreWinWrapper;
using Prism.Events;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Settings;
using FlipDirection = Common.Infrastructure.Enums.FlipRotate.FlipDirection;
using RotateDirection = Common.Infrastructure.Enums.FlipRotate.RotateDirection;

namespace Sydalin.DAM.Core.Models
{
    /// <summary>
    /// Builds new edit states for images from the state of one image (the copied image), as the
    /// StateUpdateArgs say: a new name, a rotation or flip, and whether the crop and the
    /// orientation come from the copied state or stay those of the target. The state the image had
    /// when the model was made is the one that is copied.
    /// </summary>
    public class StateUpdateModel : IStateUpdateModel
    {
        private const long NormalOrientation = 1;

        private readonly IDBManager _dbManager;
        private readonly IPathsProvider _pathsProvider;
        private readonly StateUpdateArgs _args;
        private readonly IDBImageStateWrapper _copiedState;

        public StateUpdateModel(IDBManager dbManager, IPathsProvider pathsProvider, IApplicationInfo applicationInfo,
            IDAMSettings damSettings, IEventAggregator eventAggregator, IDAMImageModel copiedImage, StateUpdateArgs args)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
            CopiedImage = copiedImage.OrThrowIfNull(nameof(copiedImage));
            _args = args;
            _copiedState = copiedImage.CurrentState;
            OriginalStateChanged = args.OriginalStateChanged;
            BaseStateId = (_copiedState as DBImageStateWrapper)?.Id;
        }

        public IDAMImageModel CopiedImage { get; }

        public bool OriginalStateChanged { get; }

        public long? BaseStateId { get; }

        /// <summary>
        /// A missing state counts as original.
        /// </summary>
        public static bool IsStateOriginal(IDBImageStateWrapper state)
        {
            return state == null || state.IsOriginal;
        }

        /// <summary>
        /// The copied adjustments applied over the given state of another image.
        /// </summary>
        public Task<IDBImageStateWrapper> CheckCanUpdatedStateAsync(IDBImageStateWrapper stateToUpdateRecord)
        {
            return CreateStateAsync(_copiedState, stateToUpdateRecord, BaseStateId);
        }

        /// <summary>
        /// The copied image's current state, changed as the arguments say.
        /// </summary>
        public Task<IDBImageStateWrapper> GetEditedStateAsync()
        {
            var state = CopiedImage.CurrentState;
            return CreateStateAsync(state, state, (state as DBImageStateWrapper)?.Id);
        }

        /// <summary>
        /// A state without adjustments (the default step) that keeps the crop and the orientation
        /// of the given state; it is original only when it has neither.
        /// </summary>
        public Task<IDBImageStateWrapper> MakeOriginalWithCropAsync(IDBImageStateWrapper state, ParsedDocumentState defaultState)
        {
            var cropInfo = state?.CropInfo;
            var orientation = state?.ImageOrientation ?? NormalOrientation;
            return _dbManager.CreateImageStateAsync(Guid.NewGuid().ToString(), _args.NewStateName, null,
                GetHash(null, cropInfo, orientation), orientation == NormalOrientation && string.IsNullOrEmpty(cropInfo), cropInfo, orientation);
        }

        private async Task<IDBImageStateWrapper> CreateStateAsync(IDBImageStateWrapper source, IDBImageStateWrapper target, long? baseStateId)
        {
            var cropInfo = _args.RemoveCrop ? target?.CropInfo : source?.CropInfo;
            var orientation = (_args.RemoveFlipRotate ? target?.ImageOrientation : source?.ImageOrientation) ?? NormalOrientation;
            if (_args.ChangeRotateDirection)
            {
                orientation = Rotate(orientation, _args.RotateDirection == RotateDirection.Right ? 90 : 270);
            }

            if (_args.ChangeFlipDirection)
            {
                orientation = Flip(orientation, _args.FlipDirection == FlipDirection.Vertical);
            }

            var isOriginal = IsStateOriginal(source) && !_args.ChangeRotateDirection && !_args.ChangeFlipDirection
                && orientation == NormalOrientation && string.IsNullOrEmpty(cropInfo);
            var state = await _dbManager.CreateImageStateAsync(Guid.NewGuid().ToString(), _args.NewStateName ?? source?.Name,
                source?.Data, GetHash(source?.Data, cropInfo, orientation), isOriginal, cropInfo, orientation).ConfigureAwait(false);

            // The new state uses the same step file and the same layer and effect files as the
            // state it was made from.
            if (source != null && state != null)
            {
                CopyStepFile(source.Guid, state.Guid);
            }

            if (baseStateId.HasValue && state != null)
            {
                await _dbManager.BindStateWithResourcesFromBaseStateIDAsync(state, baseStateId.Value).ConfigureAwait(false);
            }

            return state;
        }

        private void CopyStepFile(string sourceGuid, string newGuid)
        {
            var folder = _pathsProvider.GetCacheFolderPath();
            var sourceFile = Path.Combine(folder, sourceGuid + _pathsProvider.HistoryStepExtension);
            if (File.Exists(sourceFile))
            {
                File.Copy(sourceFile, Path.Combine(folder, newGuid + _pathsProvider.HistoryStepExtension));
            }
        }

        /// <summary>
        /// The hash tells previews of different states apart, so it covers everything the state
        /// changes.
        /// </summary>
        private static string GetHash(string data, string cropInfo, long orientation)
        {
            using (var sha = SHA1.Create())
            {
                var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(data + "|" + cropInfo + "|" + orientation));
                return BitConverter.ToString(bytes).Replace("-", string.Empty);
            }
        }

        #region EXIF orientation

        // An EXIF orientation (1-8) is a mirror (or not) followed by a clockwise rotation.
        private static readonly long[,] Orientations =
        {
            // rotation 0, 90, 180, 270 clockwise
            { 1, 6, 3, 8 }, // not mirrored
            { 2, 7, 4, 5 }, // mirrored horizontally first
        };

        private static void Decompose(long orientation, out int rotation, out bool mirrored)
        {
            for (var m = 0; m < 2; m++)
            {
                for (var r = 0; r < 4; r++)
                {
                    if (Orientations[m, r] == orientation)
                    {
                        rotation = r * 90;
                        mirrored = m == 1;
                        return;
                    }
                }
            }

            rotation = 0;
            mirrored = false;
        }

        private static long Compose(int rotation, bool mirrored)
        {
            return Orientations[mirrored ? 1 : 0, ((rotation % 360 + 360) % 360) / 90];
        }

        private static long Rotate(long orientation, int clockwiseDegrees)
        {
            Decompose(orientation, out var rotation, out var mirrored);
            return Compose(rotation + clockwiseDegrees, mirrored);
        }

        /// <summary>
        /// A horizontal flip of the shown image turns rotation r into -r with the mirror toggled; a
        /// vertical flip is a horizontal flip plus a half turn.
        /// </summary>
        private static long Flip(long orientation, bool vertical)
        {
            Decompose(orientation, out var rotation, out var mirrored);
            return Compose((vertical ? 180 : 0) - rotation, !mirrored);
        }

        #endregion
    }
}
