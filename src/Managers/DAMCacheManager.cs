using System;
using System.Collections.Generic;
using System.IO;
using Common.Core.Containers.Models;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.FileSystem;

namespace Sydalin.DAM.Core.Managers
{
    /// <summary>
    /// The document cache in the DAM paths: history step files live in the cache folder as
    /// "guid + history step extension", and the files a document refers to by key (the original
    /// image, effect resources) live in the resource folder under that key.
    /// </summary>
    public class DAMCacheManager : ICacheManager
    {
        private readonly IPathsProvider _pathsProvider;
        private readonly List<string> _addedFiles = new List<string>();

        public DAMCacheManager(IPathsProvider pathsProvider, FiltersPreviewCollection filtersPreviewCollection, IFileSystemApi fileSystemApi)
        {
            _pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
        }

        public void Init()
        {
            Directory.CreateDirectory(_pathsProvider.GetCacheFolderPath());
            Directory.CreateDirectory(_pathsProvider.GetAppResourcePath());
        }

        public string GetNameHistoryStepFile(string stepGuid)
        {
            return Path.Combine(_pathsProvider.GetCacheFolderPath(), stepGuid + _pathsProvider.HistoryStepExtension);
        }

        /// <summary>
        /// An absolute key is returned as it is.
        /// </summary>
        public string GetPathFileByKey(string key)
        {
            return Path.Combine(_pathsProvider.GetAppResourcePath(), key);
        }

        /// <summary>
        /// Copies the file into the resource folder under a new unique name and returns the copy's
        /// path, so the document keeps working when the original changes.
        /// </summary>
        public string AddInitialImageFileToCache(string filePath)
        {
            var resourcePath = _pathsProvider.GetAppResourcePath();
            Directory.CreateDirectory(resourcePath);
            var cachedFilePath = Path.Combine(resourcePath, Guid.NewGuid() + Path.GetExtension(filePath));
            File.Copy(filePath, cachedFilePath);
            _addedFiles.Add(cachedFilePath);
            return cachedFilePath;
        }

        /// <summary>
        /// Deletes the copies this manager added to the cache.
        /// </summary>
        public void RemoveTempFiles()
        {
            foreach (var file in _addedFiles)
            {
                File.Delete(file);
            }

            _addedFiles.Clear();
        }

        public void Dispose()
        {
        }
    }
}
