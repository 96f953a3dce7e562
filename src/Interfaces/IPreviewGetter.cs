using System.Threading;
using System.Threading.Tasks;
using Common.Core.Images.Base;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Models;
using MiplWrapper;

namespace Sydalin.DAM.Core.Interfaces
{
    /// <summary>
    /// Fetches previews from the memory cache, the disk cache, or by creating them.
    /// </summary>
    public interface IPreviewGetter
    {
        /// <summary>
        /// Removes all the disk cache entries
        /// </summary>
        void CleanDiskCache();

        /// <summary>
        /// Gets image preview from cache or creates a new one
        /// </summary>
        /// <param name="parameters">Preview parameters</param>
        /// <param name="cancellationToken">Can be used to cancel image preview loading</param>
        /// <returns>Preview image or null if loading preview was canceled</returns>
        Task<IPreviewImage> GetPreviewAsync(ImageGetPreviewParameters parameters, CancellationToken cancellationToken);

        /// <summary>
        /// Forcibly loads image preview into memory cache
        /// </summary>
        /// <param name="parameters">Preview parameters</param>
        /// <param name="cancellationToken">Can be used to cancel image preview loading</param>
        Task LoadPreviewToMemoryCacheAsync(ImageGetPreviewParameters parameters, CancellationToken cancellationToken);

        /// <summary>
        /// Checks preview availability in a store.
        /// Can be used outside Preview Manager but can block the store queue with number of `await IsPreviewInMemoryCache(imageModel, size);` hits
        /// </summary>
        /// <param name="model">Image request</param>
        /// <param name="previewSize">Preview size request</param>
        bool IsPreviewInMemoryCache(IDAMImageModel model, PreviewSizeEnum previewSize);

        /// <summary>
        /// Tries to get preview from memory cache
        /// </summary>
        /// <returns>True if the preview was found and loaded to the parameters data model. Otherwise returns False</returns>
        Task<bool> TryGetPreviewFromMemoryCacheAsync(ImageGetPreviewParameters parameters);
        
        /// <summary>
        /// Tries to get preview from disk cache
        /// </summary>
        Task<bool> TryGetPreviewFromDiskCacheAsync(ImageGetPreviewParameters parameters);

        /// <summary>
        /// Gets a mipl image preview for the specified image and preview size
        /// </summary>
        IMiplImage GetMiplImagePreview(IDAMImageModel model, PreviewSizeEnum previewSize, CancellationToken cancellationToken);

        /// <summary>
        /// Gets a preview existing in the managed cache (as priority order) and less or equal than actualPreviewType
        /// </summary>
        /// <param name="model">Image to get preview for</param>
        /// <param name="previewSize">Requested size</param>
        /// <returns>A preview parameters data model</returns>
        Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromMemoryCacheAsync(IDAMImageModel model, PreviewSizeEnum previewSize);
        
        /// <summary>
        /// Gets equal or lesser size preview from the Preview Catalog DB 
        /// </summary>
        /// <param name="model">Image to get</param>
        /// <param name="previewSize">Size to get</param>
        /// <returns>Image preview DTO</returns>
        Task<IImagePreviewDataModel> GetEqualOrLesserPreviewFromDiskCacheAsync(IDAMImageModel model, PreviewSizeEnum previewSize);

        /// <summary>
        /// Rebuilds a preview with the given parameters; the token cancels the work.
        /// </summary>
        Task UpdatePreview(ImageGetPreviewParameters parameters, CancellationToken cancellationToken);
    }
}
