/*
 * Holds the size and recency rules for imports. An image qualifies only when both its sides
 * strictly exceed the minimal supported size, and null metadata never qualifies. An import index
 * is visible when it is among the most recent ones, counted by a setting.
 */
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Core.Storages;
using System.Drawing;

namespace Sydalin.DAM.Core.Helpers
{
    internal static class ImportHelper
    {
        public static bool GetIndexIsVisible(long indexToImport, int maxImportIndex)
        {
            // With maxImportIndex 10 and a limit of 3, indices 8, 9 and 10 are visible, because
            // each is greater than 7.
            return indexToImport > maxImportIndex - SettingsProvider.DAMSettings.MaxImportsCountToShow;
        }

        public static bool IsFileSupported(ImageMetadata imageMetadata, Size minSize)
        {
            return imageMetadata != null && imageMetadata.Width > minSize.Width && imageMetadata.Height > minSize.Height;
        }

        public static bool IsFileSupported(ImageMetadata imageMetadata)
        {
            return IsFileSupported(imageMetadata, DAMStorage.MinimalSupportedSize);
        }

        /// <summary>
        /// The same size rule for an image already in the catalog.
        /// </summary>
        public static bool IsFileSupported(int width, int height)
        {
            return width > DAMStorage.MinimalSupportedSize.Width && height > DAMStorage.MinimalSupportedSize.Height;
        }
    }
}
