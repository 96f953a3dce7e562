// Stand-in for Common.Core.Helpers.FileOperationsHelper (outside editor framework): working replacement, file checks and copies.
using System;
using System.IO;

namespace Common.Core.Helpers
{
    public static class FileOperationsHelper
    {
        public static bool IsFileExist(string filePath)
        {
            return File.Exists(filePath);
        }

        /// <summary>
        /// Copies the file without overwriting: when the destination exists the next free name
        /// is used. <paramref name="copiedFilePath"/> is the path written, or null on failure.
        /// </summary>
        public static bool CopyFile(string sourceFilePath, string destinationFilePath, out string copiedFilePath)
        {
            copiedFilePath = null;
            try
            {
                var targetPath = NextAvailableFilePath(destinationFilePath);
                File.Copy(sourceFilePath, targetPath, false);
                copiedFilePath = targetPath;
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>True when both files exist and have the same length.</summary>
        public static bool AreFileLengthEqual(FileInfo first, FileInfo second)
        {
            first.Refresh();
            second.Refresh();
            return first.Exists && second.Exists && first.Length == second.Length;
        }

        /// <summary>
        /// The path itself when no file is there, else the first free "name (n).ext" beside it,
        /// e.g. "photo.jpg" gives "photo (1).jpg".
        /// </summary>
        public static string NextAvailableFilePath(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return filePath;
            }

            var directory = Path.GetDirectoryName(filePath) ?? string.Empty;
            var name = Path.GetFileNameWithoutExtension(filePath);
            var extension = Path.GetExtension(filePath);
            for (var index = 1; ; index++)
            {
                var candidate = Path.Combine(directory, $"{name} ({index}){extension}");
                if (!File.Exists(candidate))
                {
                    return candidate;
                }
            }
        }

        /// <summary>
        /// Writes and deletes a probe file in the folder. When that fails it throws if
        /// <paramref name="throwIfNotWritable"/> is set, else it returns false.
        /// </summary>
        public static bool CheckFolderIsWritable(string folderPath, bool throwIfNotWritable)
        {
            var probePath = Path.Combine(folderPath, "." + Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                using (File.Create(probePath, 1, FileOptions.DeleteOnClose))
                {
                }

                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                if (throwIfNotWritable)
                {
                    throw;
                }

                return false;
            }
        }
    }
}
