/*
 * Keeps the set of image ids whose metadata update is in progress, under one lock;
 * TryAddUpdatingImages returns false for an id already present, and RemoveUpdatedImage ignores ids
 * that are not in the set.
 */
using System.Collections.Generic;

namespace Sydalin.DAM.Core.Providers
{
    public class ImageMetadataUpdateProvider
    {
        public ImageMetadataUpdateProvider()
        {
            _imagesToUpdate = new HashSet<string>();
        }

        private HashSet<string> _imagesToUpdate;
        private readonly object _lock = new object();

        public bool TryAddUpdatingImages(string imageId)
        {
            lock (_lock)
            {
                return _imagesToUpdate.Add(imageId);
            }
        }

        public void RemoveUpdatedImage(string imageId)
        {
            lock (_lock)
            {
                _imagesToUpdate.Remove(imageId);
            }
        }
    }
}
