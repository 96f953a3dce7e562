// Stand-in for Common.Core.Helpers.DirectoryOperationsHelper (outside editor framework): working replacement, directory size, listing, naming, create and delete.
global using DirectoryOperationsHelper = Common.Core.Helpers.DirectoryOperationsHelper;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Common.Core.Helpers
{
    public static class DirectoryOperationsHelper
    {
        /// <summary>Total length of all files below the directory.</summary>
        public static long GetDirectorySize(DirectoryInfo directoryInfo)
        {
            return directoryInfo.Exists
                ? directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length)
                : 0;
        }

        /// <summary>Full paths of the direct subdirectories.</summary>
        public static IEnumerable<string> GetSubdirectories(string directoryPath)
        {
            return Directory.Exists(directoryPath) ? Directory.GetDirectories(directoryPath) : new string[0];
        }

        /// <summary>The path of a sibling named <paramref name="newName"/> (a rename target).</summary>
        public static string GetNewDirectoryPath(string directoryPath, string newName)
        {
            var parent = Path.GetDirectoryName(directoryPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            return parent == null ? newName : Path.Combine(parent, newName);
        }

        public static void CreateDirectory(string directoryPath)
        {
            Directory.CreateDirectory(directoryPath);
        }

        /// <summary>Deletes the directory with its content; a missing directory or a failure is ignored.</summary>
        public static void SafeDeleteDirectory(string directoryPath)
        {
            try
            {
                if (Directory.Exists(directoryPath))
                {
                    Directory.Delete(directoryPath, true);
                }
            }
            catch (IOException)
            {
            }
            catch (System.UnauthorizedAccessException)
            {
            }
        }
    }
}
