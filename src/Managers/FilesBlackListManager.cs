/*
 * Keeps a black list of files as a map from directory path to a set of file names. The list is
 * loaded from a JSON file at construction and written back by SaveHash when something was added.
 * The filtering methods combine it with the supported file types and the ignore-paths provider to
 * pick the image and document files to use. A ReaderWriterLockSlim guards the inner sets, which
 * are plain HashSets inside a ConcurrentDictionary. Directory keys compare case-sensitively, while
 * file names within a directory compare ignoring case.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.Core.Containers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Common.Files.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Infrastructure.Interfaces;
using Newtonsoft.Json;
using Unity;

namespace Sydalin.DAM.Core.Managers
{
    public class FilesBlackListManager : IFilePathsModel, IDisposable
    {
        private readonly string _pathToResourceFile;
        /// <summary>
        /// Recursion is allowed, so a thread already holding the lock can take it again without an
        /// exception.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private readonly IIgnorePathsProvider _ignorePathsProvider;
        /// <summary>
        /// Set by AddFileToHash and cleared only after a successful save, so SaveHash skips the
        /// write when nothing was added.
        /// </summary>
        private volatile bool _isChangesPresent;
        private ConcurrentDictionary<string, HashSet<string>> _files;

        [InjectionConstructor]
        public FilesBlackListManager(IIgnorePathsProvider ignorePathsProvider, IDAMPathsProvider pathsProvider)
        {
            _ignorePathsProvider = ignorePathsProvider.OrThrowIfNull(nameof(ignorePathsProvider));
            pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
            _pathToResourceFile = pathsProvider.GetBlackListFilePath();
            Init();
        }

        /// <summary>
        /// Adds the file under its directory only when the path has both a directory and a file
        /// name and the file exists on disk; errors are logged, and the finally block releases the
        /// write lock only if it was taken.
        /// </summary>
        public void AddFileToHash(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            string directory = Path.GetDirectoryName(filePath);
            string fileName = Path.GetFileName(filePath);

            if (string.IsNullOrEmpty(directory) || string.IsNullOrEmpty(fileName) || !File.Exists(filePath))
            {
                return;
            }

            try
            {
                // The lookup runs before the lock; only the change to the shared HashSet is made
                // under the write lock.
                if (_files.TryGetValue(directory, out var fileNames))
                {
                    _lock.EnterWriteLock();
                    fileNames.Add(fileName);
                    _isChangesPresent = true;
                }
                else
                {
                    _lock.EnterWriteLock();
                    // GetOrAdd under the write lock reuses a set that another thread added for the
                    // same directory, so the file name is kept either way.
                    _files.GetOrAdd(directory, _ => new HashSet<string>(StringComparer.OrdinalIgnoreCase)).Add(fileName);
                    _isChangesPresent = true;
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
            }
            finally
            {
                if (_lock.IsWriteLockHeld)
                {
                    _lock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Answers true, treating the file as listed, for a null or empty path, a path without a
        /// directory, or any exception, so the filters below skip such files.
        /// </summary>
        public bool IsFileInHash(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return true;
            }

            string directory = Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(directory))
            {
                return true;
            }

            string fileName = Path.GetFileName(filePath);

            try
            {
                _lock.EnterReadLock();
                return _files.ContainsKey(directory) && _files[directory].Contains(fileName);
            }
            catch (Exception)
            {
                // This also covers a disposed lock, since entering it then throws.
                return true;
            }
            finally
            {
                if (_lock.IsReadLockHeld)
                {
                    _lock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Builds the map from the JSON object on disk, dropping entries whose key or list is null;
        /// a missing file, an unreadable file or a JSON null leaves an empty map.
        /// </summary>
        private void Init()
        {
            if (File.Exists(_pathToResourceFile))
            {
                try
                {
                    using (FileStream fs = new FileStream(_pathToResourceFile, FileMode.Open))
                    using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
                    {
                        var dict = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(reader.ReadToEnd());
                        if (dict != null)
                        {
                            _files = new ConcurrentDictionary<string, HashSet<string>>(dict
                                .Where(x => x.Key != null && x.Value != null)
                                .Select(x => new KeyValuePair<string, HashSet<string>>(x.Key, new HashSet<string>(x.Value, StringComparer.OrdinalIgnoreCase))));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning(ex);
                }
            }

            if (_files == null)
            {
                _files = new ConcurrentDictionary<string, HashSet<string>>();
            }
        }

        /// <summary>
        /// A folder that does not exist gives an empty list; otherwise every file found at the
        /// chosen depth goes through the FileInfo filter.
        /// </summary>
        public List<FileInfo> GetFilteredImagePaths(string folderPath, HashSet<string> existingImages = null, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            DirectoryInfo directory = new DirectoryInfo(folderPath);
            List<FileInfo> filesInFolder = new List<FileInfo>();
            if (directory.Exists)
            {
                FileInfo[] filesInDirectory = directory.GetFiles("*", searchOption);
                filesInFolder = GetFilteredImagePaths(filesInDirectory, existingImages);
            }

            return filesInFolder;
        }

        public List<string> GetFilteredImagePaths(string[] paths, HashSet<string> existingImages = null)
        {
            // Paths in existingImages are dropped here as given, then checked again by FullName in
            // the FileInfo overload.
            IEnumerable<FileInfo> filteredPaths = paths.Where(x => existingImages?.Contains(x) != true).Select(x => new FileInfo(x));
            return GetFilteredImagePaths(filteredPaths, existingImages).Select(x => x.FullName).ToList();
        }

        /// <summary> Filters paths with plugins's special rules. </summary>
        /// <param name="paths">Paths to filter</param>
        public List<string> GetFilteredImagePathsForPlugin(string[] paths)
        {
            // Unlike the general image filter, this uses the plugin's list of supported types and
            // requires IsPathAvailable instead of checking the ignore list.
            return paths.Where(file =>
            {
                return ImageFileTypes.IsFileSupportedInPlugin(file) &&
                       !IsFileInHash(file) &&
                       _ignorePathsProvider.IsPathAvailable(file);
            }).ToList();
        }

        /// <summary>
        /// A file passes only if it is not in existingImages, has a supported image type, is not
        /// black-listed and is not on the ignore list.
        /// </summary>
        public List<FileInfo> GetFilteredImagePaths(IEnumerable<FileInfo> fileInfos, HashSet<string> existingImages = null)
        {
            return fileInfos.Where(fileInfo => existingImages?.Contains(fileInfo.FullName) != true
                                               && ImageFileTypes.IsFileSupported(fileInfo)
                                               && !IsFileInHash(fileInfo.FullName)
                                               && !_ignorePathsProvider.IsIgnoreListContainsPath(fileInfo.FullName)).ToList();
        }

        public List<FileInfo> GetFilteredDocumentPaths(string directoryPath, HashSet<string> existingDocumentPaths = null)
        {
            DirectoryInfo directory = new DirectoryInfo(directoryPath);
            string searchPattern = "*" + SydalinContainer.DocumentExtension;
            // No existence check is made here, so a missing directory makes GetFiles throw
            // DirectoryNotFoundException.
            FileInfo[] fileInfos = directory.GetFiles(searchPattern);
            return GetFilteredDocumentPaths(fileInfos, existingDocumentPaths);
        }

        public List<FileInfo> GetFilteredDocumentPaths(IEnumerable<FileInfo> documentFiles, HashSet<string> existingDocumentPaths = null)
        {
            // existingDocumentPaths is matched against full names, and null means nothing is
            // excluded this way.
            var filteredItems = documentFiles.Where(fileInfo => !IsFileInHash(fileInfo.FullName) && _ignorePathsProvider.IsPathAvailable(fileInfo.FullName));

            return existingDocumentPaths != null
                ? filteredItems.Where(fileInfo => !existingDocumentPaths.Contains(fileInfo.FullName)).ToList()
                : filteredItems.ToList();
        }

        /// <summary>
        /// Overwrites the file in full with the current map; a failed write is logged and leaves
        /// the change flag set, so the next call tries again.
        /// </summary>
        public void SaveHash()
        {
            if (_isChangesPresent)
            {
                // Path.GetDirectoryName returns null for a root path, and that becomes an
                // InvalidOperationException outside the try, so it reaches the caller.
                Directory.CreateDirectory(Path.GetDirectoryName(_pathToResourceFile) ?? throw new InvalidOperationException());
                try
                {
                    using (FileStream fileStream = new FileStream(_pathToResourceFile, FileMode.Create))
                    using (StreamWriter writer = new StreamWriter(fileStream, Encoding.UTF8))
                    {
                        writer.Write(JsonConvert.SerializeObject(_files));
                    }
                    _isChangesPresent = false;
                }
                catch (Exception ex)
                {
                    Log.Warning(ex);
                }
            }
        }

        public void Dispose() => _lock.Dispose();
        public int GetHashLength() => GetLength(_files);

        public string GetHashSerializationPath() => _pathToResourceFile;

        /// <summary>
        /// Counts file names across all directories, so two directories holding 2 and 1 names give
        /// 3.
        /// </summary>
        private int GetLength(ConcurrentDictionary<string, HashSet<string>> files)
        {
            int sum = 0;
            foreach (var item in files)
            {
                sum += item.Value.Count;
            }

            return sum;
        }

        /// <summary>
        /// Clear does not set the change flag, so an emptied map is written only after a later
        /// AddFileToHash.
        /// </summary>
        public void Clear() => _files.Clear();
    }
}
