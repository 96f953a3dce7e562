using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Models;
using MiplWrapper;

namespace Sydalin.DAM.Core.Interfaces
{
    /// <summary>
    /// Contract for producing preview images of catalog images, through a queue or directly, with
    /// an in-memory cache and a disk cache behind it.
    /// </summary>
    public interface IPreviewManager
    {
        /// <summary>
        /// Clears the queue for images to update preview.
        /// </summary>
        void ClearQueue();

        /// <summary>
        /// Add the specified image to the queue for image preview update. Must be called from UI thread.
        /// </summary>
        void EnqueueUpdatePreview(ImageGetPreviewParameters parameters, CancellationToken cancellationToken, SubPriorityEnum subPriority = SubPriorityEnum.Miniatures);
        
        /// <summary>
        /// Update the preview for specified images if needed. Note that this method immediately updates the preview in current thread without adding to the queue. 
        /// </summary>
        void UpdatePreview(ImageGetPreviewParameters parameters, CancellationToken cancellationToken);
        
        /// <summary>
        /// Get the preview for specified image. If preview for this size does not exist - it will be created.
        /// After creation preview will be added to memory cache.
        /// </summary>
        Task LoadPreviewToMemoryCacheAsync(IDAMImageModel model, PreviewSizeEnum previewSize, CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns true if preview is in memory cache otherwise false.
        /// </summary>
        bool IsPreviewInMemoryCache(IDAMImageModel model, PreviewSizeEnum previewSize);

        /// <summary>
        /// Tries to find in memoryCache preview with size equal or less than requested. if not - returns null.
        /// </summary>
        Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromMemoryCacheAsync(IDAMImageModel model, PreviewSizeEnum previewSize);

        /// <summary>
        /// Tries to find in the disk cache a preview with size equal or less than requested. if not - returns null.
        /// </summary>
        Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromDiskCacheAsync(IDAMImageModel model, PreviewSizeEnum previewSize);
        
        /// <summary>
        /// Get the preview for specified image. If preview for this size does not exist - it will be created.
        /// After creation preview will be added to long-time cache which is located on a disk.
        /// </summary>
        Task<IImagePreviewDataModel> GetPreviewAsync(IDAMImageModel model, PreviewSizeEnum previewSize, CancellationToken cancellationToken, bool isForceUpdate = false);
        
        /// <summary>
        /// Get the preview for specified image and return it in a form of MiplImage.
        /// </summary>
        IMiplImage GetMiplImagePreview(IDAMImageModel model, PreviewSizeEnum previewSize, CancellationToken cancellationToken);
        
        /// <summary>
        /// Set the preview priority for the specified image, it's size and priority.
        /// </summary>
        void UpdateGetPreviewSubPriority(IDAMImageModel model, PreviewSizeEnum size, PriorityEnum priority, SubPriorityEnum newSubPriority, CancellationToken cancellationToken);
        
        /// <summary>
        /// Picks the preview size the current view needs, so callers request one size instead of
        /// choosing their own.
        /// </summary>
        PreviewSizeEnum GetNeededPreviewSize();
    }
}
