/*
 * Batches image paths per folder and hands each batch to CacheOverflow subscribers. A batch is
 * handed over either when its folder reaches 20 paths or when the timer fires after adds stop.
 * AddImageToCache restarts the 500 ms timer, waits for the file, then adds the path under
 * _cacheLock. OnCacheOverflow removes a folder's set under the same lock and raises the event
 * outside it, so each batch is delivered once. TryStopTimer stops the timer once the dictionary is
 * empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Common.Files.Helpers;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Collections
{
    internal class ImagePathsCache
    {
        private const double CacheStoringIntervalMilliseconds = 500d;
        private const int CacheCapacity = 20;
        private const int WaitForFileSeconds = 10;

        /// <summary>
        /// Maps each folder to its pending paths; the HashSet drops repeat adds of the same path.
        /// </summary>
        private readonly ConcurrentDictionary<FolderNodeModel, HashSet<string>> _imagesCache =
            new ConcurrentDictionary<FolderNodeModel, HashSet<string>>();

        private readonly object _cacheLock = new object();
        private readonly Timer _timer;
        private readonly TimeSpan _waitForFileTimeout;
        
        public event Action<ImagesCacheArgs> CacheOverflow;

        public ImagePathsCache()
        {
            _waitForFileTimeout = TimeSpan.FromSeconds(WaitForFileSeconds);
            _timer = new Timer(CacheStoringIntervalMilliseconds);
            _timer.Elapsed += TimerOnElapsed;
        }

        /// <summary>
        /// Example: the 20th distinct path for a folder makes Count 20, which meets CacheCapacity
        /// and flushes that folder at once.
        /// </summary>
        public async void AddImageToCache(string path, FolderNodeModel folder)
        {
            Log.Info("AddImageToCache");
            // Restarting the timer here, before the file wait, pushes the timed flush 500 ms past
            // the latest add.
            RefreshTimer();
            await FileSystemHelper.WaitForFile(path, _waitForFileTimeout).ConfigureAwait(false);
            bool overflow;
            lock (_cacheLock)
            {
                var cacheItems = _imagesCache.GetOrAdd(folder, model => CreateValue(path));
                cacheItems.Add(path);
                overflow = cacheItems.Count >= CacheCapacity;
            }

            if (overflow)
                OnCacheOverflow(folder);

            TryStopTimer();
        }

        private static HashSet<string> CreateValue(string path)
        {
            return new HashSet<string>(CacheCapacity) {path};
        }

        private void OnCacheOverflow(FolderNodeModel folder)
        {
            HashSet<string> imagePaths;
            lock (_cacheLock)
            {
                // Another flush may already have removed the folder; TryRemove under the lock lets
                // only one caller take the set.
                if (!_imagesCache.TryRemove(folder, out imagePaths) || !imagePaths.Any())
                    return;
            }

            var imagesCacheArgs = new ImagesCacheArgs(folder, imagePaths);
            CacheOverflow?.Invoke(imagesCacheArgs);
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            if (_imagesCache.Any())
            {
                foreach (var folder in _imagesCache.Keys)
                    OnCacheOverflow(folder);
            }
        }

        private void RefreshTimer()
        {
            _timer.Stop();
            _timer.Interval = CacheStoringIntervalMilliseconds;
            _timer.Start();
        }

        private void TryStopTimer()
        {
            lock (_cacheLock)
            {
                if (!_imagesCache.Any())
                    _timer?.Stop();
                else
                    _timer?.Start();
            }
        }
    }
}
