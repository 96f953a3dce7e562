/*
 * Checks that the destination drive can hold a set of files with more than 1 MB to spare, and
 * shows a warning message box when it cannot. The list overload sums the file lengths and hands
 * the total to the size overload, which queries free space on the root of the destination.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Core.Helpers;
using Common.Infrastructure.Helpers;
using Common.Localizer.Helpers;

namespace Sydalin.DAM.Core.Models.Import.Helpers
{
    public static class FreeSpaceValidator
    {
        private const ulong MinimumFreeBytesAllowed = 1048576; // 1 MB

        public static bool ValidateFreeSpace(DirectoryInfo destinationDir, List<FileInfo> fileSystemInfos, string message)
        {
            var totalFilesSize = fileSystemInfos.Sum(x => x.Length);
            return ValidateFreeSpace(destinationDir, totalFilesSize, message);
        }

        public static bool ValidateFreeSpace(DirectoryInfo destinationDir, long totalFilesSize, string message)
        {
            var rootFullName = destinationDir.Root.FullName;
            VolumeHelper.GetDiskFreeSpace(rootFullName, out var totalDiskSize, out var freeSpace);

            // Both parts are needed, because the first keeps the ulong subtraction from wrapping.
            // Example: 10 MB free and 9.5 MB of files leave 0.5 MB, which is not above 1 MB, so
            // the check fails.
            var result = freeSpace > (ulong) totalFilesSize && (freeSpace - (ulong) totalFilesSize) > MinimumFreeBytesAllowed;

            if (!result)
            {
                ShowNotEnoughSpaceOnDisk(rootFullName, totalFilesSize, (long) freeSpace, (long) totalDiskSize, message);
            }
            return result;
        }

        private static void ShowNotEnoughSpaceOnDisk(string rootFullName, long totalFilesSize, long freeSpace, long totalDiskSize, string message)
        {
            var nl = System.Environment.NewLine;
            var caption = "There is not enough space on disc".Translate();
            // The caller's message follows the missing amount, then the drive, free space and
            // total size each go on their own line.
            var text = string.Format("You need an additional {0}".Translate(), FileSizeHelper.ToString(totalFilesSize - freeSpace)) + " " + message;
            var discString = string.Format("Disc {0}".Translate(), rootFullName);
            var currentFreeSpace = string.Format("Space free: {0}".Translate(), FileSizeHelper.ToString(freeSpace));
            var totalSize = string.Format("Total size: {0}".Translate(), FileSizeHelper.ToString(totalDiskSize));
            System.Windows.MessageBox.Show(text + nl + discString + nl + currentFreeSpace + nl + totalSize + nl, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        }
    }
}
