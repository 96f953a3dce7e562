// Stand-in for Common.Files.Helpers.ImageFileTypes (outside framework): working replacement, the supported image and camera RAW extensions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Common.Files.Helpers
{
    public static class ImageFileTypes
    {
        private static readonly HashSet<string> RasterExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".jpg", ".jpeg", ".jpe", ".png", ".tif", ".tiff", ".bmp", ".gif", ".heic", ".heif", ".webp"
        };

        private static readonly HashSet<string> RawExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".3fr", ".arw", ".cr2", ".cr3", ".crw", ".dcr", ".dng", ".erf", ".iiq", ".kdc", ".mef", ".mos", ".mrw",
            ".nef", ".nrw", ".orf", ".pef", ".raf", ".raw", ".rw2", ".rwl", ".sr2", ".srf", ".srw", ".x3f"
        };

        public static IEnumerable<string> SupportedExtensions => RasterExtensions.Concat(RawExtensions);

        /// <summary>
        /// The extension is given with its leading dot, as Path.GetExtension returns it.
        /// </summary>
        public static bool IsRawExtension(string extension)
        {
            return !string.IsNullOrEmpty(extension) && RawExtensions.Contains(extension);
        }

        public static bool IsSupportedExtension(string extension)
        {
            return !string.IsNullOrEmpty(extension) && (RasterExtensions.Contains(extension) || RawExtensions.Contains(extension));
        }

        public static bool IsFileSupported(string filePath)
        {
            return IsSupportedExtension(Path.GetExtension(filePath));
        }

        public static bool IsFileSupported(FileInfo fileInfo)
        {
            return fileInfo != null && IsSupportedExtension(fileInfo.Extension);
        }

        /// <summary>
        /// Running as a plug-in, the host hands over the same image and RAW types.
        /// </summary>
        public static bool IsFileSupportedInPlugin(string filePath)
        {
            return IsFileSupported(filePath);
        }

        /// <summary>
        /// A file dialog filter for the given extensions, e.g. ".8bf" gives "*.8bf files|*.8bf".
        /// </summary>
        public static string GetExtensionFilterForOpenFileDialog(params string[] extensions)
        {
            var patterns = string.Join(";", extensions.Select(x => "*" + x));
            return $"{patterns} files|{patterns}";
        }
    }
}
