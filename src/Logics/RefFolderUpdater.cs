/*
 * Applies a batch of added and removed file-system paths to the catalog tree under a reference
 * folder. UpdateRootRefFolderContent first pairs added files with removed files that the image
 * cache resolves to the same image, and treats those pairs as moves. The remaining removals and
 * additions are grouped by parent directory and applied to the matching folder models. Last, the
 * moves reassign images from their old folder to the new one. Folder models are found with
 * SearchModelHelper and images through the storage's image cache, while the catalog edits go
 * through the node, image and import managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.Comparers;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;

namespace Sydalin.DAM.Core.Logics
{
    public class RefFolderUpdater : IRefFolderUpdater
    {
        /// <summary>
        /// Compares FileInfo entries so that Except can drop a group's directory entries and leave
        /// only its files.
        /// </summary>
        private readonly FileSystemInfoEqualityComparer<System.IO.FileInfo> _filesComparer;
        private readonly INodeManager _nodeManager;
        private readonly IImagesManager _imagesManager;
        private readonly ImportManager _importManager;
        /// <summary>
        /// Only used to filter newly added file paths before they are imported.
        /// </summary>
        private readonly IFilePathsModel _blackListManager;
        private readonly DAMStorage _storage;

        public RefFolderUpdater(INodeManager nodeManager, IImagesManager imagesManager, ImportManager importManager, IFilePathsModel blackListManager, DAMStorage storage)
        {
            _nodeManager = nodeManager;
            _imagesManager = imagesManager;
            _importManager = importManager;
            _blackListManager = blackListManager;
            _storage = storage;
            _filesComparer = new FileSystemInfoEqualityComparer<System.IO.FileInfo>();
        }

        /// <summary>
        /// Null parameters are ignored. The steps run as removals, then additions, then moves.
        /// Moved files are taken out of both lists beforehand, so they are neither deleted from the
        /// catalog nor imported again as new files.
        /// </summary>
        public void UpdateRootRefFolderContent(RefFolderUpdateParameters updateParams)
        {
            if (updateParams == null)
            {
                return;
            }

            List<System.IO.FileInfo> addedPaths = updateParams.AddedPaths.Select(x => new System.IO.FileInfo(x)).ToList();
            List<System.IO.FileInfo> removedPaths = updateParams.RemovedPaths.Select(x => new System.IO.FileInfo(x)).ToList();

            var movedFiles = GetMovedFiles(ref addedPaths, ref removedPaths);
            RemoveItemsFromRootFolder(updateParams.RefFolder, removedPaths);
            AddItemsToRootFolder(updateParams.RefFolder, addedPaths);
            MoveFilesBetweenFolders(updateParams.RefFolder, movedFiles);
        }

        /// <summary>
        /// Both lists are edited in place: each matched removed entry is dropped at once, and the
        /// added entries are dropped after the loop, because addedFiles is being enumerated.
        /// Example: added D:\B\a.jpg, removed D:\A\a.jpg; if the cache resolves the added file to
        /// an image whose stored path is D:\A\a.jpg (case ignored), D:\B\a.jpg is returned as moved
        /// and both lists lose their entry. Directory entries and files the cache does not know are
        /// never treated as moves.
        /// </summary>
        private List<System.IO.FileInfo> GetMovedFiles(ref List<System.IO.FileInfo> addedFiles, ref List<System.IO.FileInfo> removedFiles)
        {
            var movedFiles = new List<System.IO.FileInfo>();
            foreach (System.IO.FileInfo addedPath in addedFiles)
            {
                if (!addedPath.Attributes.HasFlag(System.IO.FileAttributes.Directory) && _storage.ImageCache.TryGetImageByFileInfo(addedPath, out IDAMImageModel model))
                {
                    string imagePath = model.GetImagePath();
                    System.IO.FileInfo removedPath = removedFiles.FirstOrDefault(x => x.FullName.EqualsIgnoreCase(imagePath));
                    if (removedPath != null)
                    {
                        movedFiles.Add(addedPath);
                        removedFiles.Remove(removedPath);
                    }
                }
            }

            foreach (System.IO.FileInfo movedFile in movedFiles)
            {
                addedFiles.Remove(movedFile);
            }

            return movedFiles;
        }

        /// <summary>
        /// Groups removed paths by parent directory in path order, so a parent group comes before
        /// its children. A group is skipped when its own folder or its immediate parent is already
        /// recorded as removed, and the skipped folder is recorded too, so the next level down is
        /// skipped in turn. Example: removing folder C:\A (in group C:\) records C:\A, so group
        /// C:\A\B is skipped and C:\A\B is recorded.
        /// </summary>
        private void RemoveItemsFromRootFolder(FolderNodeModel rootFolder, IReadOnlyCollection<System.IO.FileInfo> removedPaths)
        {
            var removedLocations = new HashSet<string>();
            var removedPathsByDirectory = removedPaths.GroupBy(x => x.Directory.FullName).OrderBy(x => x.Key);

            foreach (IGrouping<string, System.IO.FileInfo> pathsInDir in removedPathsByDirectory)
            {
                var directory = new System.IO.DirectoryInfo(pathsInDir.Key);
                string dirPath = directory.FullName;

                if (removedLocations.Contains(dirPath) || removedLocations.Contains(directory.Parent?.FullName))
                {
                    removedLocations.Add(dirPath);
                    continue;
                }

                // When no folder model is found, file removals and the count update for this group
                // are skipped.
                FolderNodeModel folderModel = SearchModelHelper.FindFolderModel(rootFolder, dirPath);

                var removedDirs = new List<FolderNodeModel>();
                var removedFileNames = new HashSet<string>();

                foreach (System.IO.FileInfo fileItem in pathsInDir)
                {
                    // A removed path that resolves to a folder model under this folder counts as a
                    // folder removal. Any other path is treated as a file and later matched by
                    // file name only.
                    FolderNodeModel removedDir = SearchModelHelper.FindFolderModel(folderModel, fileItem.FullName);
                    if (removedDir != null)
                    {
                        removedDirs.Add(removedDir);
                        continue;
                    }

                    removedFileNames.Add(fileItem.Name);
                }

                if (removedDirs.HasItems())
                {
                    RemoveDirsFromRootFolder(rootFolder, removedDirs);
                    removedLocations.UnionWith(removedDirs.Select(x => x.Path));
                }

                if (folderModel != null && removedFileNames.HasItems())
                {
                    // Trashed images are included, so a deleted file is matched even when its
                    // image is in the trash. The matches are handed to ValidateImages for this
                    // folder.
                    IEnumerable<IDAMImageModel> removedItems = folderModel.GetAllNodeImagesWithTrashed().Where(img => removedFileNames.Contains(img.GetFileName()));
                    _imagesManager.ValidateImages(folderModel, removedItems, CancellationToken.None);
                }

                folderModel?.UpdateImagesCount();
            }
        }

        private void AddItemsToRootFolder(FolderNodeModel rootFolder, IReadOnlyCollection<System.IO.FileInfo> addedPaths)
        {
            var addedLocations = new HashSet<string>();
            // Sorted by path, as with removals, so a parent's new folder is recorded before its
            // child groups are seen, and those groups are then skipped.
            var addedPathsByDirectory = addedPaths.GroupBy(x => x.Directory.FullName).OrderBy(x => x.Key);

            foreach (IGrouping<string, System.IO.FileInfo> pathsInDir in addedPathsByDirectory)
            {
                var directory = new System.IO.DirectoryInfo(pathsInDir.Key);
                string dirPath = directory.FullName;

                // A group inside a folder created earlier in this loop is skipped and recorded, as
                // with removals.
                if (addedLocations.Contains(dirPath) || addedLocations.Contains(directory.Parent?.FullName))
                {
                    addedLocations.Add(dirPath);
                    continue;
                }

                // Entries are split by the Directory attribute: directories become new folders
                // under the group's folder model, and the rest are files to import.
                var addedDirs = pathsInDir.Where(x => x.Attributes.HasFlag(System.IO.FileAttributes.Directory));
                List<System.IO.FileInfo> addedFiles = pathsInDir.Except(addedDirs, _filesComparer).ToList();
                FolderNodeModel folderModel = SearchModelHelper.FindFolderModel(rootFolder, dirPath);

                if (addedDirs.HasItems())
                {
                    IEnumerable<AddFolderParameters> addFolderParameters = addedDirs.Select(dir => new AddFolderParameters(dir.FullName, folderModel, true, false, false, true));
                    _nodeManager.AddNewFolderAsync(addFolderParameters);
                    // Recording the new folders makes later groups inside them skip, which leaves
                    // their content to the folder addition.
                    addedLocations.UnionWith(addedDirs.Select(x => x.FullName));
                }

                if (addedFiles.HasItems())
                {
                    // Files pass through the path filter first, and only the paths it returns are
                    // imported into the folder.
                    var importedFiles = _blackListManager.GetFilteredImagePaths(addedFiles).ToList();
                    _importManager.AddValidatedDataToFolder(folderModel, importedFiles, CancellationToken.None);
                }

                folderModel.UpdateImagesCount();
            }
        }

        private void RemoveDirsFromRootFolder(FolderNodeModel rootFolder, IEnumerable<FolderNodeModel> folderModels)
        {
            // If the root folder itself is among the removed folders, it stays in the catalog: its
            // accessibility is refreshed and the remaining entries are not processed. Every other
            // folder goes to RemoveFolderFromCatalogWithDelay.
            foreach (FolderNodeModel model in folderModels)
            {
                if (ReferenceEquals(rootFolder, model))
                {
                    rootFolder.RefreshAccessibility();
                    break;
                }

                _nodeManager.RemoveFolderFromCatalogWithDelay(model);
            }
        }

        /// <summary>
        /// Moved files are grouped by their new directory, which gives the destination folder.
        /// Within each group the cached images are grouped by PathId, their current folder id, so
        /// each source folder gets one ChangeImagesRefFolder call. Example: three files moved into
        /// D:\B, two from folder id 5 and one from id 7, give two calls. Files not found in the
        /// cache, and groups whose source folder cannot be resolved, are left unchanged.
        /// </summary>
        private void MoveFilesBetweenFolders(FolderNodeModel rootFolder, List<System.IO.FileInfo> movedFiles)
        {
            if (movedFiles.HasItems())
            {
                var movedFilesByDirectory = movedFiles.GroupBy(x => x.Directory.FullName).OrderBy(x => x.Key);
                foreach (IGrouping<string, System.IO.FileInfo> pathsInDir in movedFilesByDirectory)
                {
                    var directory = new System.IO.DirectoryInfo(pathsInDir.Key);
                    string dirPath = directory.FullName;

                    FolderNodeModel destFolder = SearchModelHelper.FindFolderModel(rootFolder, dirPath);
                    var images = new List<IDAMImageModel>();
                    foreach (System.IO.FileInfo filePath in pathsInDir)
                    {
                        if (_storage.ImageCache.TryGetImageByFileInfo(filePath, out IDAMImageModel model))
                        {
                            images.Add(model);
                        }
                    }

                    IEnumerable<IGrouping<long, IDAMImageModel>> imagesGroupedByOldFolder = images.GroupBy(x => x.PathId);
                    foreach (IGrouping<long, IDAMImageModel> groupedImages in imagesGroupedByOldFolder)
                    {
                        NodeManagerHelper.TryGetDirectory(groupedImages.Key, _storage, out FolderNodeModel sourceFolder);
                        if (sourceFolder != null)
                        {
                            _nodeManager.ChangeImagesRefFolder(groupedImages.ToList(), sourceFolder, destFolder);
                            sourceFolder.UpdateImagesCount();
                        }
                    }
                }
            }
        }
    }
}
