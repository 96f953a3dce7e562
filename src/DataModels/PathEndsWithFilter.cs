/*
 * Path filter that matches when the full path ends with IgnorePath, ignoring case.
 */
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.DataModels
{
    public class PathEndsWithFilter : IPathFilter
    {
        public string IgnorePath { get; }

        public PathEndsWithFilter(string path)
        {
            IgnorePath = path;
        }

        public bool Compare(string sourcePath)
        {
            // Example: IgnorePath "\Temp" matches "C:\x\temp". A null sourcePath throws
            // NullReferenceException.
            return sourcePath.EndsWith(IgnorePath, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
