/*
 * Builds the path of a catalog's backup folder and wraps each file in a folder that matches an
 * extension into a FileBackupModel.
 */
using Sydalin.DAM.Core.Models.Backup;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sydalin.DAM.Core.Helpers
{
    public static class BackupHelper
    {
        public static string GetBackupDirectoryPath(string catalogDirectoryPath) => Path.Combine(catalogDirectoryPath, "Backups");

        public static List<FileBackupModel> GetFilesBackups(string pathToFolder, string searchExtension)
        {
            // Searches the top folder only; an extension such as ".bak" becomes the pattern
            // "*.bak".
            return Directory.EnumerateFiles(pathToFolder, "*" + searchExtension).Select(file =>
            {
                return new FileBackupModel(file);
            }).ToList();
        }
    }
}
