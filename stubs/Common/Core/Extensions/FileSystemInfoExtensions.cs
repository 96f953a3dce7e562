// Stand-in for Common.Core.Extensions (outside editor framework): working replacement, DirectoryInfo extensions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Core.Helpers;

namespace Common.Core.Extensions
{
    public static class FileSystemInfoExtensions
    {
        /// <summary>True when both denote the same directory (trailing separators ignored).</summary>
        public static bool FullPathEqualTo(this DirectoryInfo directory, DirectoryInfo other)
        {
            if (directory == null || other == null)
            {
                return directory == other;
            }

            var comparison = Environment.OSVersion.Platform == PlatformID.Win32NT
                ? StringComparison.OrdinalIgnoreCase
                : StringComparison.Ordinal;
            return string.Equals(Trim(directory.FullName), Trim(other.FullName), comparison);
        }

        /// <summary>
        /// The directory and its ancestors whose full path is longer than
        /// <paramref name="pathLength"/>; the outermost is on top.
        /// </summary>
        public static Stack<DirectoryInfo> GetParents(this DirectoryInfo directory, int pathLength)
        {
            var parents = new Stack<DirectoryInfo>();
            for (var current = directory; current != null && Trim(current.FullName).Length > pathLength; current = current.Parent)
            {
                parents.Push(current);
            }

            return parents;
        }

        /// <summary>All files below the directory, subdirectories included.</summary>
        public static IEnumerable<FileInfo> EnumerateAllFiles(this DirectoryInfo directory)
        {
            return directory.EnumerateFiles("*", SearchOption.AllDirectories);
        }

        /// <summary>The path below the volume root, e.g. "/media/usb/a/b" on "/media/usb" gives "a/b".</summary>
        public static string GetRelativePath(this DirectoryInfo directory)
        {
            var root = VolumeHelper.GetRootNameFromPath(directory.FullName);
            var fullPath = Trim(directory.FullName);
            return fullPath.Length > root.Length ? fullPath.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar) : string.Empty;
        }

        private static string Trim(string path)
        {
            var root = Path.GetPathRoot(path);
            return path.Length > root.Length ? path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) : path;
        }
    }
}
