using System.Threading.Tasks;
using Common.Core.Images.Base;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces.Storages;

namespace Sydalin.DAM.Core.Interfaces.Managers
{

    /// <summary>
    /// This class is needed as an abstraction over the PreviewStorage instance
    /// since PreviewStorage should NOT care about file existent or not.
    /// Requested and removed from DB photos still should be available from cache
    /// _without touching source file in any way_
    /// PreviewStorage should simply write data to DB. 
    /// All removing, checking for existence, etc should be handled here.
    /// </summary>
    public interface IPreviewDiskCacheManager
    {
        /// <summary>
        /// The priority travels with the preview so that disk writes can be ordered.
        /// </summary>
        void AddImage(IPreviewImage preview, string path, string previewId, string imageGuid, PreviewSizeEnum previewSize, PriorityEnum priority);
        /// <summary>
        /// Deletes every cached preview, but only when the secondary database has no entries.
        /// </summary>
        Task CleanAllPreviewsIfSecondaryDBIsEmpty();
        void CleanOldPreviews();
        /// <summary>
        /// Reads cached bytes using the path and the preview id, and by the contract above it never
        /// opens the source file.
        /// </summary>
        Task<byte[]> GetPreviewFromDiskCacheAsync(string path, string previewId);
        /// <summary>
        /// Refreshes the date stored for the preview so it counts as recently used when old
        /// previews are cleaned up.
        /// </summary>
        void UpdateDatePreviewInDB(string previewId);
    }
}
