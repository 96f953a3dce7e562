/*
 * Keeps a thread-safe set of paths that are marked as being processed, stored as the keys of a
 * ConcurrentDictionary whose values are unused. Every lock and unlock overload funnels into two
 * private loops. IsPathProcessing counts a path as processing when it or any of its ancestor
 * folders is in the set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace Sydalin.DAM.Core.Models.FilesWatcher
{
    public class ProcessingPaths
    {
        private readonly ConcurrentDictionary<string, string> _pathsCache;

        public ProcessingPaths()
        {
            _pathsCache = new ConcurrentDictionary<string, string>();
        }

        public void LockPaths(params string[] paths)
        {
            Lock(paths);
        }

        public void LockPaths(List<string> filePaths)
        {
            Lock(filePaths);
        }

        public void LockPaths(IEnumerable<string> filePaths)
        {
            Lock(filePaths);
        }

        public void UnlockPaths(params string[] paths)
        {
            Unlock(paths);
        }

        public void UnlockPaths(List<string> paths)
        {
            Unlock(paths);
        }

        public void UnlockPaths(IEnumerable<string> paths)
        {
            Unlock(paths);
        }

        /// <summary>
        /// Walks up with Path.GetDirectoryName: for C:\a\b\c.jpg it checks that path, then C:\a\b,
        /// C:\a and C:\, and stops when the directory name is null or empty. Keys match exactly and
        /// case-sensitively.
        /// </summary>
        public bool IsPathProcessing(string path)
        {
            var exists = _pathsCache.ContainsKey(path);
            if (!exists)
            {
                var dirPath = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dirPath))
                {
                    exists = IsPathProcessing(dirPath);
                }
            }

            return exists;
        }

        private void Lock(IEnumerable<string> filePaths)
        {
            foreach (var filePath in filePaths)
            {
                // A path that is already locked is left as is; locks are not counted, so one
                // unlock frees a path that was locked twice.
                _pathsCache.TryAdd(filePath, String.Empty);
            }
        }

        private void Unlock(IEnumerable<string> paths)
        {
            foreach (var path in paths)
            {
                // Unlocking a path that was never locked does nothing.
                _pathsCache.TryRemove(path, out string _);
            }
        }
    }
}
