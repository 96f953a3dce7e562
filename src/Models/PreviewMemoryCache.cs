/*
 * Keeps preview bytes in memory in two dictionaries, one for tiny previews and one for all other
 * sizes. Only the non-tiny store is size-limited: each addition is queued with its byte length and
 * added to a running total. Oldest entries are evicted first until the total is within the
 * configured RAM limit.
 */
using System.Collections.Concurrent;
using System.Threading;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Settings;
using Unity;

namespace Sydalin.DAM.Core.Models
{
    public class PreviewMemoryCache : IPreviewMemoryCache
    {
        private readonly long _maxCacheSize;

        private readonly ConcurrentQueue<PreviewInfo> _previewSizes;
        private readonly ConcurrentDictionary<string, byte[]> _previewCache;
        private readonly ConcurrentDictionary<string, byte[]> _previewCacheTiny;
        private long _previewCacheSize;

        [InjectionConstructor]
        public PreviewMemoryCache(IDAMSettings settings)
        {
            _previewSizes = new ConcurrentQueue<PreviewInfo>();
            _previewCache = new ConcurrentDictionary<string, byte[]>();
            _previewCacheTiny = new ConcurrentDictionary<string, byte[]>();

            // A missing or non-numeric setting falls back to 512 MB. The limit is computed in
            // long, so 512 becomes 536,870,912 bytes.
            if (!int.TryParse(settings.RAMCacheSizeMb, out int ramCache))
            {
                ramCache = 512;
            }
            _maxCacheSize = ramCache * 1024L * 1024L;
        }

        public byte[] GetPreview(string previewId, PreviewSizeEnum previewSize)
        {
            var cache = previewSize == PreviewSizeEnum.Tiny ? _previewCacheTiny : _previewCache;
            cache.TryGetValue(previewId, out var imageStream);
            return imageStream;
        }

        public bool ContainsInCache(string previewId, PreviewSizeEnum previewSize)
        {
            if (previewSize == PreviewSizeEnum.Tiny)
            {
                return _previewCacheTiny.ContainsKey(previewId);
            }
            
            return _previewCache.ContainsKey(previewId);
        }

        public void AddImageToCache(byte[] imageStream, string previewId, PreviewSizeEnum previewSize)
        {
            if (imageStream == null) return;

            if (previewSize == PreviewSizeEnum.Tiny)
            {
                // Tiny previews are neither counted toward the size limit nor queued for eviction.
                _previewCacheTiny.AddOrUpdate(previewId, imageStream);
            }
            else
            {
                _previewCache.AddOrUpdate(previewId, imageStream);
                // Every call enqueues and counts the bytes, even when the id is already cached.
                _previewSizes.Enqueue(new PreviewInfo(previewId, (uint)imageStream.Length));
                Interlocked.Add(ref _previewCacheSize, imageStream.Length);
                ClearCacheExcess();
            }
        }

        public void ClearCache()
        {
            // Only the queued full-size entries are removed; the tiny dictionary keeps its
            // contents.
            while (_previewSizes.TryDequeue(out var previewToClear))
            {
                _previewCache.TryRemove(previewToClear.Id, out _);
            }

            _previewCacheSize = 0;
        }

        private void ClearCacheExcess()
        {
            // With a 100-byte limit, adding 60 then 50 bytes gives 110. The 60-byte entry is
            // dequeued first, leaving 50.
            while (Interlocked.Read(ref _previewCacheSize) > _maxCacheSize)
            {
                if (!_previewSizes.TryDequeue(out var previewToClear))
                {
                    break;
                }

                Interlocked.Add(ref _previewCacheSize, -1L * previewToClear.Size);
                // If a dequeued id is no longer in the dictionary, for example one queued twice
                // and already evicted, the whole full-size store is emptied and the total reset to
                // zero.
                if (!_previewCache.TryRemove(previewToClear.Id, out _))
                {
                    ClearCache();
                }
            }
        }
        
        private class PreviewInfo
        {
            public string Id { get; }
            public uint Size { get; }

            public PreviewInfo(string id, uint size)
            {
                Id = id;
                Size = size;
            }
        }
    }
}
