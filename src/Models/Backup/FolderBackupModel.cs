/*
 * Backup entry for a folder, sized by the shared directory-size helper once the base constructor
 * has parsed the folder name.
 */
using System.IO;
using Common.Core.Helpers;

namespace Sydalin.DAM.Core.Models.Backup
{
    public class FolderBackupModel : BackupModel
    {
        public FolderBackupModel(string path) : base(path)
        {
            var directoryInfo = new DirectoryInfo(path);
            Size = DirectoryOperationsHelper.GetDirectorySize(directoryInfo);
        }
    }
}
