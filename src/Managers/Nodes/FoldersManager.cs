/*
 * Builds a FolderTreeNodeDTO tree for a directory on disk, recursing into subfolders that are not
 * yet in the catalog. Each node records its DirectoryInfo, its name and its path relative to the
 * given volume. Subfolders already found under the storage's RootFolder are not descended into;
 * their ids are collected instead, so the tree holds only new folders. The ignore-paths provider
 * decides which folders stay leaves and validates each folder that gets listed. The cancellation
 * token is checked before every subfolder.
 */
using System.IO;
using System.Threading;
using Common.Files.Helpers;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Import.DataModels;
using Sydalin.DAM.Core.Storages;

namespace Sydalin.DAM.Core.Managers.Nodes
{
    public class FoldersManager
    {
        private readonly IIgnorePathsProvider _ignorePathsProvider;
        private readonly DAMStorage           _storage;

        internal FoldersManager(IIgnorePathsProvider ignorePathsProvider, DAMStorage storage)
        {
            _ignorePathsProvider = ignorePathsProvider;
            _storage             = storage;
        }

        /// <summary>
        /// Returns tree of folders from static storage by path
        /// </summary>
        public FolderTreeNodeDTO GetDirectoryTree(string path, VolumeModel volume, CancellationToken token, bool includeSubdirectories = true)
        {
            // A null here makes the method return null, and a recursive caller then skips that
            // child.
            DirectoryInfo d = FileSystemHelper.CreateDirectoryInfo(path);
            if (d == null)
            {
                return null;
            }
            
            var treeNode = new FolderTreeNodeDTO(d)
            {
                Directory = d,
                RelativePath = volume.GetPathWithoutVolume(path),
                Name = d.Name
            };
            // An ignored folder is still returned, but as a leaf with no children or
            // existing-folder ids, and is not listed, so an unreadable one does not throw.
            if (!_ignorePathsProvider.IsIgnoreListContainsPath(path))
            {
                DirectoryInfo[] subDirectories = d.GetDirectories();
                _ignorePathsProvider.ValidateDirectoryForSydalinCatalog(d);

                // When this flag is false, the folder is still listed and validated but gets no
                // children or ids. Recursive calls use the default true, so the flag only affects
                // the top level.
                if (includeSubdirectories)
                {
                    foreach (DirectoryInfo subDirectory in subDirectories)
                    {
                        // This throws OperationCanceledException, which abandons the whole tree
                        // rather than returning a partial one.
                        token.ThrowIfCancellationRequested();
                        // A subfolder already in the catalog is represented only by its id, and
                        // its own subtree is not scanned.
                        var existingFolder = SearchModelHelper.GetExistingRefFolder(_storage.RootFolder, subDirectory.FullName);
                        if (existingFolder != null)
                        {
                            treeNode.ExistingFolderIds.Add(existingFolder.Id);
                        }
                        else
                        {
                            var childNode = GetDirectoryTree(subDirectory.FullName, volume, token);
                            if (childNode != null)
                            {
                                treeNode.AddChild(childNode);
                            }
                        }
                    }
                }
            }
            return treeNode;
        }
    }
}
