/*
 * Base for backup entries whose file or folder name, minus its extension, is a Unix time in
 * seconds. The constructor parses that name into CreationDate and sets the path fields only when
 * parsing succeeds. Otherwise IsValid is false and FullPath and FileName stay null. Subclasses set
 * Size after this constructor has run.
 */
using System;
using System.IO;
using Common.Infrastructure.Logics.Loggers;

namespace Sydalin.DAM.Core.Models.Backup
{
    public abstract class BackupModel : IBackupModel
    {
        public DateTimeOffset CreationDate { get; }
        public string FullPath { get; }
        public string FileName { get; }
        public bool IsValid { get; }
        public long Size { get; protected set; }

        protected BackupModel(string path)
        {
            try
            {
                // For example, a path ending in 12345.zip parses to 12345 seconds after the Unix
                // epoch, while backup.zip fails to parse and leaves IsValid false.
                var isValid = long.TryParse(Path.GetFileNameWithoutExtension(path), out var unixCreationTime);
                if (isValid)
                {
                    // FromUnixTimeSeconds throws for values outside the range DateTimeOffset
                    // supports, such as a very large numeric name; the catch below turns that into
                    // an invalid entry.
                    var creationDate = DateTimeOffset.FromUnixTimeSeconds(unixCreationTime);

                    FullPath = path;
                    FileName = Path.GetFileName(path);
                    CreationDate = creationDate;
                }

                IsValid = isValid;
            }
            catch (Exception e)
            {
                Log.Error(e);
                IsValid = false;
            }
        }
    }
}
