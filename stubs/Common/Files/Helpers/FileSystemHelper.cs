// Stand-in for Common.Files.Helpers.FileSystemHelper (outside framework): working replacement, file system helpers on System.IO.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Common.Files.Helpers
{
    public static class FileSystemHelper
    {
        private static readonly TimeSpan WaitStep = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// Null when the path is not a valid directory path.
        /// </summary>
        public static DirectoryInfo CreateDirectoryInfo(string path)
        {
            try
            {
                return new DirectoryInfo(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static bool IsDirectory(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// True when a file can be created in the directory; the test file is removed again.
        /// </summary>
        public static bool IsDirectoryWritable(string directoryPath)
        {
            try
            {
                var testFile = Path.Combine(directoryPath, Path.GetRandomFileName());
                using (new FileStream(testFile, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsPathRoot(string path)
        {
            var root = Path.GetPathRoot(path);
            return !string.IsNullOrEmpty(root) &&
                   string.Equals(root.TrimEnd('\\', '/'), path.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Moves every file of the source folder into the destination folder, replacing files of the
        /// same name.
        /// </summary>
        public static void MoveFiles(string sourceFolder, string destinationFolder)
        {
            Directory.CreateDirectory(destinationFolder);
            foreach (var file in Directory.GetFiles(sourceFolder))
            {
                var destination = Path.Combine(destinationFolder, Path.GetFileName(file));
                if (File.Exists(destination))
                {
                    File.Delete(destination);
                }

                File.Move(file, destination);
            }
        }

        /// <summary>
        /// Waits until the file can be opened for exclusive reading (a writer has finished with it)
        /// or the timeout passes.
        /// </summary>
        public static async Task WaitForFile(string path, TimeSpan timeout)
        {
            var waited = TimeSpan.Zero;
            while (true)
            {
                try
                {
                    using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        return;
                    }
                }
                catch (IOException)
                {
                    if (waited >= timeout || !File.Exists(path))
                    {
                        return;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    return;
                }

                await Task.Delay(WaitStep).ConfigureAwait(false);
                waited += WaitStep;
            }
        }
    }
}
