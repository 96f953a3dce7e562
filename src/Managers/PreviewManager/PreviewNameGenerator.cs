/*
 * Builds file locations for cached previews: a database file in a PreviewCache folder next to the
 * catalog file, and JPEG files under the catalog path. The JPEG files are spread over two levels
 * of subfolders, named from the first four characters of each file name.
 */
using System;
using System.IO;

namespace Sydalin.DAM.Core.Managers
{
    public static class PreviewNameGenerator
    {
        private const string PreviewDBFile = "cache_db.db";
        private const string PreviewExtension = ".jpg";

        internal static string GetPreviewDbFilePath(string catalogFilePath)
        {
            string previewDb;
            // Any exception, such as a null directory name for a root path or a failure to create
            // the folder, returns an empty string instead of throwing. On success the folder
            // exists before the path is returned.
            try
            {
                var directoryPath = Path.GetDirectoryName(catalogFilePath);
                var cacheFolderPath = Path.Combine(directoryPath, "PreviewCache");
                previewDb = Path.Combine(cacheFolderPath, PreviewDBFile);
                Directory.CreateDirectory(cacheFolderPath);
            }
            catch (Exception)
            {
                previewDb = string.Empty;
            }

            return previewDb;
        }

        internal static string GetPreviewFilePath(string catalogPath, string damImageGuid, int previewSize, string stateHash)
        {
            var fileName = GetCachePreviewId(damImageGuid, previewSize, stateHash) + PreviewExtension;
            return GetPreviewFilePath(catalogPath, fileName);
        }

        public static string GetCachePreviewId(string damImageGuid, int previewSize, string stateHash)
        {
            var hash = stateHash ?? "";
            // Hyphens are removed from the whole joined string, hash included. For example, guid
            // "1a2b-3c", size 512 and a null hash give "1a2b3c512".
            return (damImageGuid + previewSize + hash).Replace("-", "");
        }

        public static string GetPreviewFilePathById(string catalogPath, string previewId)
        {
            var fileName = previewId + PreviewExtension;
            return GetPreviewFilePath(catalogPath, fileName);
        }

        private static string GetPreviewFilePath(string catalogPath, string fileName)
        {
            // Id 1a2b3c512 gives catalogPath\PreviewCache\1a\2b\1a2b3c512.jpg. The appended ".jpg"
            // keeps the name at least four characters long, so both Substring calls stay in range.
            var firstSubFolder = fileName.Substring(0, 2);
            var secondSubFolder = fileName.Substring(2, 2);
            return Path.Combine(catalogPath, "PreviewCache", firstSubFolder, secondSubFolder, fileName);
        }
    }
}
