/*
 * Holds preview image bytes in memory, looked up by the pair of a preview id and a preview size.
 */
using Sydalin.DAM.Core.Enums;

namespace Sydalin.DAM.Core.Interfaces
{
    public interface IPreviewMemoryCache
    {
        void AddImageToCache(byte[] preview, string previewId, PreviewSizeEnum previewSize);
        byte[] GetPreview(string previewId, PreviewSizeEnum previewSize);
        bool ContainsInCache(string previewId, PreviewSizeEnum previewSize);
        void ClearCache();
    }
}
