/*
 * Path filter that tests only the last segment of a path against IgnorePath, not the full path.
 */
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.DataModels
{
    using System.IO;

    public class DirectoryPathStartsWithFilter : IPathFilter
    {
        public string IgnorePath { get; }

        public DirectoryPathStartsWithFilter(string path)
        {
            IgnorePath = path;
        }

        public bool Compare(string sourcePath)
        {
            // Example: with IgnorePath ".git", C:\a\.github matches, but C:\.git\b does not,
            // because only "b" is tested. A null path gives false.
            return Path.GetFileName(sourcePath)?.StartsWith(IgnorePath, System.StringComparison.OrdinalIgnoreCase) ?? false;
        }
    }
}
