using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.FilesWatcher;
using Sydalin.DAM.Infrastructure.Interfaces;

namespace Sydalin.DAM.Core.Providers
{
    /// <summary>
    /// Paths that are neither imported nor watched: system folders, hidden items, the open
    /// catalog's own folder and the preview folders of other catalogs met while importing. Paths
    /// locked by a running file operation are unavailable until they are unlocked.
    /// </summary>
    public class IgnorePathsProvider : IIgnorePathsProvider
    {
        private const string PreviewDBFileName = "cache_db.db";

        private readonly object _syncRoot = new object();
        private readonly ProcessingPaths _lockedPaths;
        private readonly List<IPathFilter> _systemPaths;
        private readonly List<IPathFilter> _catalogPaths;

        public IgnorePathsProvider(IDAMCatalogPathsProvider catalogPathsProvider)
        {
            catalogPathsProvider.OrThrowIfNull(nameof(catalogPathsProvider));
            _lockedPaths = new ProcessingPaths();
            _systemPaths = CreateSystemPaths();
            _catalogPaths = new List<IPathFilter>();
            UpdateIgnorePathsByCatalogPath(catalogPathsProvider.CurrentCatalogFilePath);
        }

        public List<IPathFilter> GetIgnorePaths()
        {
            lock (_syncRoot)
            {
                return _systemPaths.Concat(_catalogPaths).ToList();
            }
        }

        public bool IsPathAvailable(string fullPath)
        {
            return !IsIgnoreListContainsPath(fullPath) && !_lockedPaths.IsPathProcessing(fullPath);
        }

        public bool IsPathsAvailable(params string[] paths)
        {
            return paths.All(IsPathAvailable);
        }

        public bool IsIgnoreListContainsPath(string fullPath)
        {
            return !string.IsNullOrEmpty(fullPath) && GetIgnorePaths().Any(x => x.Compare(fullPath));
        }

        /// <summary>
        /// Replaces the catalog part of the list with the catalog's own folder, which holds its
        /// database, previews, caches and backups.
        /// </summary>
        public void UpdateIgnorePathsByCatalogPath(string catalogFilePath)
        {
            lock (_syncRoot)
            {
                _catalogPaths.Clear();
                var catalogFolder = string.IsNullOrEmpty(catalogFilePath) ? null : Path.GetDirectoryName(catalogFilePath);
                if (!string.IsNullOrEmpty(catalogFolder))
                {
                    _catalogPaths.Add(new PathStartsWithFilter(catalogFolder));
                }
            }
        }

        public void LockPaths(IEnumerable<string> paths)
        {
            _lockedPaths.LockPaths(paths);
        }

        public void UnlockPaths(IEnumerable<string> paths)
        {
            _lockedPaths.UnlockPaths(paths);
        }

        /// <summary>
        /// A directory that holds a catalog has its preview folder (thousands of cached JPEG
        /// files) added to the ignore list, so the previews are never imported as photos.
        /// </summary>
        public void ValidateDirectoryForSydalinCatalog(DirectoryInfo directoryInfo)
        {
            var previewFolder = Path.Combine(directoryInfo.FullName, Helpers.CatalogHelper.DAMCacheFolderName);
            if (File.Exists(Path.Combine(previewFolder, PreviewDBFileName)) && !IsIgnoreListContainsPath(previewFolder))
            {
                lock (_syncRoot)
                {
                    _systemPaths.Add(new PathStartsWithFilter(previewFolder));
                }
            }
        }

        /// <summary>
        /// The Windows, program and application data folders, the recycle bin and volume
        /// information folders, hidden items whose name starts with a dot and temporary files.
        /// Folders the system does not have are skipped.
        /// </summary>
        private static List<IPathFilter> CreateSystemPaths()
        {
            var systemFolders = new[]
            {
                Environment.SpecialFolder.Windows,
                Environment.SpecialFolder.ProgramFiles,
                Environment.SpecialFolder.ProgramFilesX86,
                Environment.SpecialFolder.ApplicationData,
                Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolder.CommonApplicationData
            };

            var result = systemFolders.Select(Environment.GetFolderPath)
                                      .Where(x => !string.IsNullOrEmpty(x))
                                      .Distinct()
                                      .Select(x => (IPathFilter)new PathStartsWithFilter(x))
                                      .ToList();

            result.Add(new DirectoryPathStartsWithFilter("$RECYCLE.BIN"));
            result.Add(new DirectoryPathStartsWithFilter("System Volume Information"));
            result.Add(new DirectoryPathStartsWithFilter("."));
            result.Add(new PathEndsWithFilter(".tmp"));
            return result;
        }
    }
}
