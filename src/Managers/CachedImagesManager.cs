/*
 * Keeps a one-entry preview cache for each size, small and large, pairing a file name with its
 * preview document. Storing a new preview cleans the document it replaces, and a lookup returns
 * the document only when the requested file name equals the stored one.
 */
namespace Sydalin.DAM.Core.Managers
{
    using Common.Core.Models.Document;
    using Common.Infrastructure.Extensions;
    using DataModels;
    using Enums;

    /// <summary>
    /// Manages cached images.
    /// </summary>
    public class CachedImagesManager
    {
        /// <summary>
        /// At most one cached preview per size; null until the first CacheImage call for that size.
        /// </summary>
        private PreviewCacheData _smallImage;
        private PreviewCacheData _largeImage;

        internal void CacheImage(string fileName, PreviewImageDocument document, PreviewSizeEnum previewSizeEnum)
        {
            // Empty names and null documents are ignored and leave the current entry in place.
            if (fileName.IsNullOrEmpty() || document.IsNull())
            {
                return;
            }

            switch (previewSizeEnum)
            {
                case PreviewSizeEnum.Small:
                    // The replaced document is cleaned before it is dropped.
                    _smallImage?.Document?.CleanDocument();
                    _smallImage = new PreviewCacheData(fileName, document);
                    break;
                case PreviewSizeEnum.Large:
                    _largeImage?.Document?.CleanDocument();
                    _largeImage = new PreviewCacheData(fileName, document);
                    break;
            }
        }

        internal PreviewImageDocument GetCachedImage(string fileName, PreviewSizeEnum previewSizeEnum)
        {
            PreviewImageDocument result = null;

            // Sizes other than Small and Large are never cached, so lookups for them return null.
            switch (previewSizeEnum)
            {
                case PreviewSizeEnum.Small:
                    if (_smallImage != null && _smallImage.FileName.Equals(fileName))
                    {
                        result = _smallImage.Document;
                    }

                    break;
                case PreviewSizeEnum.Large:
                    if (_largeImage != null && _largeImage.FileName.Equals(fileName))
                    {
                        result = _largeImage.Document;
                    }

                    break;
            }

            return result;
        }
    }
}
