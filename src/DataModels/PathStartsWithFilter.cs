/*
 * Path filter that matches when the full path begins with IgnorePath, ignoring case.
 */
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.DataModels
{
    public class PathStartsWithFilter : IPathFilter
    {
        public string IgnorePath { get; }

        public PathStartsWithFilter(string path)
        {
            IgnorePath = path;
        }

        public bool Compare(string sourcePath)
        {
            // Example: IgnorePath "C:\Cache" matches "c:\cache\a.jpg". A null sourcePath throws
            // NullReferenceException.
            return sourcePath.StartsWith(IgnorePath, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
