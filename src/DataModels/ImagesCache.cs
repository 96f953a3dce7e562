/*
 * Indexes image models two ways. A double-key dictionary finds a model by guid (first key) or by
 * file identifier (second key), and a second map takes a database path id to the models under that
 * path. The add and remove methods update both structures, and RefreshImageKey re-inserts a model
 * whose keys changed. Each method makes several separate calls on the two structures with no lock
 * around them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Core.Helpers;
using Common.Infrastructure.Common.Collections;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.DataModels
{
    internal class ImagesCache
    {
        /// <summary>
        /// Entries are stored under each model's own key pair. Key.Item1 serves as the guid, and
        /// second-key lookups take a file identifier.
        /// </summary>
        private readonly DoubleKeyLazyConcurrentDictionary<string, string, IDAMImageModel> _imageCache;
        /// <summary>
        /// Path id to models. A list is created the first time its path id is linked and stays in
        /// the map even after it becomes empty.
        /// </summary>
        private readonly LazyConcurrentDictionary<long, ConcurrentList<IDAMImageModel>> _groupedImagesByPath;

        public ImagesCache()
        {
            _imageCache = new DoubleKeyLazyConcurrentDictionary<string, string, IDAMImageModel>(caseInsensitiveKeys: false);
            _groupedImagesByPath = new LazyConcurrentDictionary<long, ConcurrentList<IDAMImageModel>>();
        }

        public void Remove(IReadOnlyCollection<IDAMImageModel> images)
        {
            foreach (var image in images)
            {
                Remove(image);
            }
        }

        public void Remove(IDAMImageModel image)
        {
            // The path-list lookup here uses DBImage.PathId, while RemoveImagesByPathLink uses the
            // model's own PathId.
            _imageCache.TryRemove(image, out _);
            TryGetImagesByPathId(image.DBImage.PathId, out var imagesList);
            // A missing list means the image was never linked to that path, so only the key index
            // changes.
            imagesList?.Remove(image);
        }

        public bool TryAdd(IDAMImageModel image)
        {
            // The path link is added whatever TryAdd returns; the returned bool reflects only the
            // key index.
            var result = _imageCache.TryAdd(image);
            LinkImageWithPath(image);
            return result;
        }

        /// <summary>
        /// Looks up by guid and calls valueFactory only on a miss. The new model is stored under
        /// its own Key.Item1 and then linked to its path.
        /// </summary>
        public IDAMImageModel GetOrAddByGuid(string guid, System.Func<string, IDAMImageModel> valueFactory)
        {
            _imageCache.TryGetValueByFirstKey(guid, out var imageModel);
            if (imageModel == null)
            {
                imageModel = valueFactory(guid);
                _imageCache.TryAddByFirstKey(imageModel.Key.Item1, imageModel);
                LinkImageWithPath(imageModel);
            }
            return imageModel;
        }

        public bool TryGetImageModelByGuid(string imageGuid, out IDAMImageModel imageModel)
        {
            return _imageCache.TryGetValueByFirstKey(imageGuid, out imageModel);
        }

        public bool TryGetImageByFileInfo(FileInfo fileInfo, out IDAMImageModel image)
        {
            return TryGetImageByFileInfo(fileInfo, isFileExist: true, out image);
        }

        public bool TryGetLostImageByFileInfo(FileInfo fileInfo, out IDAMImageModel image)
        {
            return TryGetImageByFileInfo(fileInfo, isFileExist: false, out image);
        }

        public bool TryGetImagesByPathId(long pathId, out IList<IDAMImageModel> imageModels)
        {
            // Hands out the cached list itself, not a copy, so any change a caller makes to it
            // alters the index.
            var result = _groupedImagesByPath.TryGetValue(pathId, out var models);
            imageModels = models;
            return result;
        }

        public void RemoveImagesByPathLink(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            foreach (var image in imageModels)
            {
                // Models whose path id has no list are skipped. The key index is untouched, so
                // these models can still be found by guid or file identifier.
                var pathId = image.PathId;
                if (_groupedImagesByPath.TryGetValue(pathId, out var imagesList))
                {
                    imagesList.Remove(image);
                }
            }
        }

        public void RefreshImageKey(IDAMImageModel image)
        {
            // The old entry must be removed before RefreshKey runs so that it is found under its
            // old key. The path link is not updated here.
            _imageCache.TryRemove(image, out _);
            image.RefreshKey();
            _imageCache.TryAdd(image);
        }

        public void Clear()
        {
            _imageCache.Clear();
            _groupedImagesByPath.Clear();
        }

        /// <summary>
        /// HasItems and Count look only at the key index, not the path lists.
        /// </summary>
        public bool HasItems()
        {
            return _imageCache.Values.Any();
        }

        public int Count()
        {
            return _imageCache.Values.Count();
        }

        private void LinkImageWithPath(IDAMImageModel imageModel)
        {
            var pathId = imageModel.DBImage.PathId;
            // GetOrAdd creates an empty list the first time a path id is seen, and the model is
            // then appended to it.
            _groupedImagesByPath.GetOrAdd(pathId, pId => new ConcurrentList<IDAMImageModel>())
                .Add(imageModel);
        }

        /// <summary>
        /// The two public overloads differ only in the isFileExist flag that is passed on to
        /// CommonHelper.GetFileIdentifier.
        /// </summary>
        private bool TryGetImageByFileInfo(FileInfo fileInfo, bool isFileExist, out IDAMImageModel image)
        {
            image = null;
            var fileIdentifier = CommonHelper.GetFileIdentifier(fileInfo, isFileExist);
            // A null identifier ends the lookup with false and a null image.
            if (fileIdentifier == null)
            {
                return false;
            }
            return TryGetImageModelByFileIdentifier(fileIdentifier, out image);
        }

        private bool TryGetImageModelByFileIdentifier(string fileIdentifier, out IDAMImageModel imageModel)
        {
            // The file identifier is the second key of the double-key index.
            return _imageCache.TryGetValueBySecondKey(fileIdentifier, out imageModel);
        }
    }
}
