/*
 * Provides thin lookups for catalog navigation: filtered image files in a folder come from the
 * supplied filter model, and a folder node is found by its path through two storage caches.
 */
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;
using Common.Core.Interfaces;
using System.Collections.Generic;
using System.IO;

namespace Sydalin.DAM.Core.Helpers
{
    internal static class NodeManagerHelper
    {
        public static List<FileInfo> GetFilteredFiles(
            string directoryPath,
            IFilePathsModel blackListManager,
            HashSet<string> existedImagesPaths = null,
            SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return blackListManager.GetFilteredImagePaths(directoryPath, existedImagesPaths, searchOption);
        }

        /// <summary>
        /// Resolves the path to its id in PathCache, then resolves that id to a node in
        /// FolderCache; when the path is unknown it returns false with folderModel null, otherwise
        /// the result is FolderCache's.
        /// </summary>
        public static bool TryGetDirectory(string path, DAMStorage storage, out FolderNodeModel folderModel)
        {
            var result = false;
            folderModel = null;

            if (storage.PathCache.TryGetValueBySecondKey(path, out FolderPathModel directoryPathModel))
                result = TryGetDirectory(directoryPathModel.Id, storage, out folderModel);

            return result;
        }

        public static bool TryGetDirectory(long idPath, DAMStorage storage, out FolderNodeModel folderModel)
        {
            return storage.FolderCache.TryGetValueBySecondKey(idPath, out folderModel);
        }
    }
}
