// Stand-in for Common.Core.Helpers.CommonHelper (outside editor framework): working replacement, file identifiers, show in file manager, recycle bin (freedesktop Trash).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace Common.Core.Helpers
{
    public static class CommonHelper
    {
        /// <summary>
        /// Identifies a file by the file system's own id, which a rename or a move within its volume
        /// keeps and no other file shares: its device and inode numbers. With
        /// <paramref name="isFileExist"/> false (a lost file) the identifier is built from the full
        /// path only. Null when an existing file cannot be read.
        /// </summary>
        public static string GetFileIdentifier(FileInfo fileInfo, bool isFileExist)
        {
            if (!isFileExist)
            {
                return GetLostFileIdentifier(fileInfo.FullName);
            }

            try
            {
                fileInfo.Refresh();
                var buffer = new byte[256];
                if (!fileInfo.Exists || stat(fileInfo.FullName, buffer) != 0)
                {
                    return null;
                }

                // st_dev and st_ino are the first two 64-bit fields of struct stat on 64-bit Linux.
                return BuildIdentifier(BitConverter.ToInt64(buffer, 0), BitConverter.ToInt64(buffer, 8));
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// The same identifier for a catalogue record: read from the file when it exists, else
        /// (lost, or unreadable) from the path, or from the stored length and date.
        /// </summary>
        public static string GetFileIdentifier(string filePath, long fileSize, long creationDate, bool isFileExists)
        {
            if (!isFileExists)
            {
                return GetLostFileIdentifier(filePath);
            }

            return GetFileIdentifier(new FileInfo(filePath), true) ?? BuildIdentifier(fileSize, creationDate);
        }

        /// <summary>Identifies a directory by its full path without a trailing separator.</summary>
        public static string GetDirectoryIdentifier(string directoryPath)
        {
            if (string.IsNullOrEmpty(directoryPath))
            {
                return directoryPath;
            }

            var fullPath = Path.GetFullPath(directoryPath);
            var root = Path.GetPathRoot(fullPath);
            return fullPath.Length > root.Length
                ? fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                : fullPath;
        }

        /// <summary>Opens the system file manager at the file (selected) or folder.</summary>
        public static void ShowInExplorer(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                Process.Start("explorer.exe", File.Exists(path) ? $"/select,\"{path}\"" : $"\"{path}\"");
                return;
            }

            var folder = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
            Process.Start("xdg-open", $"\"{folder}\"");
        }

        /// <summary>
        /// Moves a file or folder to the user's recycle bin, the freedesktop Trash
        /// ($XDG_DATA_HOME/Trash, by default ~/.local/share/Trash): the item goes to files/ and a
        /// .trashinfo with its original path and deletion date goes to info/.
        /// </summary>
        public static void MoveToRecycleBin(string path)
        {
            var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
            var isDirectory = Directory.Exists(fullPath);
            if (!isDirectory && !File.Exists(fullPath))
            {
                throw new FileNotFoundException("Nothing to move to the recycle bin.", fullPath);
            }

            var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            if (string.IsNullOrEmpty(dataHome))
            {
                dataHome = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
            }

            var trashFiles = Path.Combine(dataHome, "Trash", "files");
            var trashInfo = Path.Combine(dataHome, "Trash", "info");
            Directory.CreateDirectory(trashFiles);
            Directory.CreateDirectory(trashInfo);

            var name = Path.GetFileName(fullPath);
            var trashName = name;
            for (var index = 2; File.Exists(Path.Combine(trashFiles, trashName)) || Directory.Exists(Path.Combine(trashFiles, trashName))
                || File.Exists(Path.Combine(trashInfo, trashName + ".trashinfo")); index++)
            {
                trashName = $"{name}.{index}";
            }

            var info = "[Trash Info]\n"
                       + "Path=" + EscapePath(fullPath) + "\n"
                       + "DeletionDate=" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "\n";
            var infoPath = Path.Combine(trashInfo, trashName + ".trashinfo");
            File.WriteAllText(infoPath, info, new UTF8Encoding(false));

            var target = Path.Combine(trashFiles, trashName);
            try
            {
                if (isDirectory)
                {
                    MoveDirectory(fullPath, target);
                }
                else
                {
                    MoveFile(fullPath, target);
                }
            }
            catch
            {
                File.Delete(infoPath);
                throw;
            }
        }

        [System.Runtime.InteropServices.DllImport("libc", SetLastError = true)]
        private static extern int stat(string path, byte[] buffer);

        private static string BuildIdentifier(long first, long second)
        {
            return first.ToString(CultureInfo.InvariantCulture) + "_" + second.ToString(CultureInfo.InvariantCulture);
        }

        private static string GetLostFileIdentifier(string filePath)
        {
            return "lost_" + filePath;
        }

        private static void MoveFile(string source, string target)
        {
            try
            {
                File.Move(source, target);
            }
            catch (IOException)
            {
                // Another device: copy, then delete.
                File.Copy(source, target);
                File.Delete(source);
            }
        }

        private static void MoveDirectory(string source, string target)
        {
            try
            {
                Directory.Move(source, target);
            }
            catch (IOException)
            {
                CopyDirectory(new DirectoryInfo(source), target);
                Directory.Delete(source, true);
            }
        }

        private static void CopyDirectory(DirectoryInfo source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target, file.Name));
            }

            foreach (var directory in source.GetDirectories())
            {
                CopyDirectory(directory, Path.Combine(target, directory.Name));
            }
        }

        /// <summary>Percent-encodes the path as the Trash spec asks (RFC 2396, '/' kept).</summary>
        private static string EscapePath(string path)
        {
            var builder = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(path))
            {
                var c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "/-_.!~*'()".IndexOf(c) >= 0)
                {
                    builder.Append(c);
                }
                else
                {
                    builder.Append('%').Append(b.ToString("X2"));
                }
            }

            return builder.ToString();
        }
    }
}
