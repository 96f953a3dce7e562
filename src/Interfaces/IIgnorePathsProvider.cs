using System.Collections.Generic;
using System.IO;

namespace Sydalin.DAM.Core.Interfaces
{
    /// <summary>
    /// Implements methods for getting all the ignored system folders
    /// </summary>
    public interface IIgnorePathsProvider
    {
        /// <summary>
        /// Each filter holds one ignored path and a way to compare other paths against it.
        /// </summary>
        List<IPathFilter> GetIgnorePaths();
        /// <summary>
        /// Determines whether the given path is not ignored
        /// </summary>
        bool IsPathAvailable(string fullPath);

        /// <summary>
        /// The many-path form of IsPathAvailable.
        /// </summary>
        bool IsPathsAvailable(params string[] paths);

        /// <summary>
        /// Checks catalog file path for occurrences in the ignore list
        /// </summary>
        bool IsIgnoreListContainsPath(string fullPath);

        /// <summary>
        /// Updates DB ignore paths
        /// </summary>
        /// <param name="catalogFilePath">Catalog file path</param>
        void UpdateIgnorePathsByCatalogPath(string catalogFilePath);


        /// <summary>
        /// LockPaths and UnlockPaths take the same kind of path list and are used as a pair.
        /// </summary>
        void LockPaths(IEnumerable<string> paths);
        void UnlockPaths(IEnumerable<string> paths);


        /// <summary>
        /// Checks a folder chosen for a catalog.
        /// </summary>
        void ValidateDirectoryForSydalinCatalog(DirectoryInfo directoryInfo);


    }
}
