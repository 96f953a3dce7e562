/*
 * Backup entry for a single file, sized by the file's length once the base constructor has parsed
 * the name.
 */
using System.IO;

namespace Sydalin.DAM.Core.Models.Backup
{
    public class FileBackupModel : BackupModel
    {
        public FileBackupModel(string path) : base(path)
        {
            var fileInfo = new FileInfo(path);
            Size = fileInfo.Length;
        }
    }
}
