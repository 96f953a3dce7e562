namespace Sydalin.DAM.Core.Interfaces.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using Sydalin.DAM.Core.Models;

    /// <summary>
    /// Service for working with images adjustment in DAM context
    /// Stores last selected image adjustment to copy and sync
    /// Manages adjustment resets.
    /// </summary>
    public interface IAdjustmentManager
    {
        /// <summary>
        /// Notify subscribers that current image state was updated.
        /// </summary>
        event Action CurrentImageStateUpdated;

        /// <summary>
        /// Pastes the stored image state to the selected images.
        /// Accepts cancellation token to abort bulk apply process.
        /// </summary>
        Task PasteAdjustmentAsync(CancellationToken token);

        /// <summary>
        /// Sync the stored image state to the selected images.
        /// Accepts cancellation token to abort bulk apply process.
        /// </summary>
        Task SyncAdjustmentsAsync(CancellationToken token);

        /// <summary>
        /// Resets adjustment to neutral values for the selected images.
        /// Accepts cancellation token to abort bulk reset process.
        /// </summary>
        Task ResetAdjustmentAsync(CancellationToken token);

        /// <summary>
        /// Stores adjustment values from the selected image.
        /// </summary>
        void CopyAdjustmentFromSelectedImage();

        /// <summary>
        /// Check if reset is available for the selected images.
        /// </summary>
        bool CanResetAdjustment();

        /// <summary>
        /// Check if sync adjustments is available for the selected images.
        /// </summary>
        bool CanSyncAdjustment();

        /// <summary>
        /// Check if paste stored adjustments is available for the selected images.
        /// </summary>
        bool CanPasteAdjustment();

        /// <summary>
        /// Refreshes the current image state for the given images.
        /// </summary>
        Task CurrentImageUpdateAsync(IList<IDAMImageModel> images);
    }
}
