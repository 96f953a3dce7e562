// Stand-in for DBCoreWinWrapper.DBReactorWrapper (outside native database wrapper): working replacement, the volume, path and folder tables.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBCoreWinWrapper
{
    public partial class DBReactorWrapper
    {
        public DBRefFolderWrapper GetRootFolder()
        {
            return Read(() => Tables.Folders.Values.Where(x => x.ParentId == NoParentId).Select(ReadEntity).FirstOrDefault());
        }

        public List<DBRefFolderWrapper> GetAllRefFolders()
        {
            return Read(() => Tables.Folders.Values.Select(ReadEntity).ToList());
        }

        public List<DBRefFolderWrapper> GetDescendants(DBRefFolderWrapper parent)
        {
            return Read(() => GetDescendantIds(parent.Id).Select(id => ReadEntity(Tables.Folders[id])).ToList());
        }

        /// <summary>
        /// Adds the folder and its path (the path row is reused when it exists). Throws when a
        /// folder already refers to that path.
        /// </summary>
        public DBFolderWithPath AddFolder(string name, long parentId, OSPath path, DBVolumeWrapper volume)
        {
            return Write(() =>
            {
                var dbPath = FindOrAddPath(path, volume.Id);
                if (Tables.Folders.Values.Any(x => x.PathId == dbPath.Id))
                {
                    throw new DBCoreException("A folder for " + path.WinPath + " is already in the catalog.");
                }

                var folder = new DBRefFolderWrapper { Id = NextId(), ParentId = parentId, PathId = dbPath.Id };
                Tables.Folders[folder.Id] = folder;
                return new DBFolderWithPath { DBFolder = ReadEntity(folder), DbPath = Clone(dbPath) };
            });
        }

        public bool ChangeParentFolder(DBRefFolderWrapper folder, DBRefFolderWrapper parentFolder)
        {
            return Write(() =>
            {
                if (!Tables.Folders.TryGetValue(folder.Id, out var stored) || !Tables.Folders.ContainsKey(parentFolder.Id)
                    || folder.Id == parentFolder.Id || GetDescendantIds(folder.Id).Contains(parentFolder.Id))
                {
                    return false;
                }

                stored.ParentId = parentFolder.Id;
                folder.ParentId = parentFolder.Id;
                return true;
            });
        }

        /// <summary>
        /// Removes the folder with its sub-folders and aliases, and the given images (null: none).
        /// Paths stay until ClearDanglingPaths.
        /// </summary>
        public void RemoveRefFolder(DBRefFolderWrapper folder, List<IDBImageWrapper> images)
        {
            Write(() =>
            {
                foreach (var id in GetDescendantIds(folder.Id).Concat(new[] { folder.Id }))
                {
                    Tables.Folders.Remove(id);
                    Tables.FavoriteAliases.RemoveAll(x => x.EntityType == DBEntityTypeEnum.RefFolder && x.EntityId == id);
                }

                foreach (var image in images ?? new List<IDBImageWrapper>())
                {
                    RemoveImageRows(image.Id);
                }
            });
        }

        /// <summary>
        /// Moves the folder's path (and every path below it on the old volume) to newPath on
        /// newVolume and returns the folder with its sub-folders and their new paths.
        /// </summary>
        public DBRefFolderTreeWrapper RenameRefFolder(DBRefFolderWrapper folder, DBPathWrapper path, DBVolumeWrapper oldVolume, DBVolumeWrapper newVolume, OSPath newPath)
        {
            return Write(() =>
            {
                if (!Tables.Folders.TryGetValue(folder.Id, out var stored) || !Tables.Paths.TryGetValue(path.Id, out var storedPath))
                {
                    return null;
                }

                MovePaths(storedPath, newVolume.Id, newPath);
                return new DBRefFolderTreeWrapper { RootNode = CreateFolderNode(stored) };
            });
        }

        /// <summary>
        /// Stores the folder tree: every node without a ref folder gets its path and a new folder
        /// under its parent's folder; every node gets Path, RefFolder and IsInitialized written.
        /// </summary>
        public void SaveAndFetchTree(IFolderTreeNode rootNode, DBVolumeWrapper volume)
        {
            Write(() => SaveTreeNode(rootNode, volume));
        }

        public DBPathWrapper AddPath(OSPath path, DBVolumeWrapper volume)
        {
            return Write(() => Clone(FindOrAddPath(path, volume.Id)));
        }

        public DBPathWrapper GetPath(long id)
        {
            return Read(() => Tables.Paths.TryGetValue(id, out var path) ? Clone(path) : null);
        }

        /// <summary>
        /// -1 when the path is not in the catalog.
        /// </summary>
        public long GetPathId(OSPath path, DBVolumeWrapper volume)
        {
            return Read(() => FindPath(path, volume.Id)?.Id ?? -1);
        }

        public List<string> GetPaths()
        {
            return Read(() => Tables.Paths.Values.Select(x => x.Path.WinPath).ToList());
        }

        public List<DBPathWrapper> GetAllPaths()
        {
            return Read(() => Tables.Paths.Values.Select(Clone).ToList());
        }

        public bool RenamePath(DBPathWrapper path, DBVolumeWrapper oldVolume, DBVolumeWrapper newVolume, OSPath newPath)
        {
            return Write(() =>
            {
                if (!Tables.Paths.TryGetValue(path.Id, out var storedPath))
                {
                    return false;
                }

                MovePaths(storedPath, newVolume.Id, newPath);
                path.Path = newPath;
                path.VolumeId = newVolume.Id;
                return true;
            });
        }

        /// <summary>
        /// Removes the paths that no folder and no image refers to.
        /// </summary>
        public void ClearDanglingPaths()
        {
            Write(() =>
            {
                var used = new HashSet<long>(Tables.Folders.Values.Select(x => x.PathId).Concat(Tables.Images.Values.Select(x => x.PathId)));
                foreach (var id in Tables.Paths.Keys.Where(id => !used.Contains(id)).ToList())
                {
                    Tables.Paths.Remove(id);
                }
            });
        }

        /// <summary>
        /// Ordered by id, so the default volume (id 1) comes first.
        /// </summary>
        public List<DBVolumeWrapper> GetVolumesFromDB()
        {
            return Read(() => Tables.Volumes.OrderBy(x => x.Id).Select(Clone).ToList());
        }

        public DBVolumeWrapper AddVolumeToDB(string guid, string info)
        {
            return Write(() =>
            {
                var volume = new DBVolumeWrapper { Id = (int)NextId(), Guid = guid, Info = info };
                Tables.Volumes.Add(volume);
                return Clone(volume);
            });
        }

        private List<long> GetDescendantIds(long folderId)
        {
            var ids = new List<long>();
            var parents = new List<long> { folderId };
            for (var i = 0; i < parents.Count; i++)
            {
                var children = Tables.Folders.Values.Where(x => x.ParentId == parents[i]).Select(x => x.Id).ToList();
                ids.AddRange(children);
                parents.AddRange(children);
            }

            return ids;
        }

        private DBPathWrapper FindPath(OSPath path, long volumeId)
        {
            return Tables.Paths.Values.FirstOrDefault(x => x.VolumeId == volumeId && x.Path.WinPath == path.WinPath);
        }

        private DBPathWrapper FindOrAddPath(OSPath path, long volumeId)
        {
            var dbPath = FindPath(path, volumeId);
            if (dbPath == null)
            {
                dbPath = new DBPathWrapper { Id = NextId(), Path = path, VolumeId = volumeId };
                Tables.Paths[dbPath.Id] = dbPath;
            }

            return dbPath;
        }

        /// <summary>
        /// Re-roots the path and every path below it on its volume, e.g. a\b\c with a\b -> x gives x\c.
        /// </summary>
        private void MovePaths(DBPathWrapper storedPath, long newVolumeId, OSPath newPath)
        {
            var oldPath = storedPath.Path.WinPath;
            var oldVolumeId = storedPath.VolumeId;
            foreach (var path in Tables.Paths.Values.Where(x => x.VolumeId == oldVolumeId && IsBelow(x.Path.WinPath, oldPath)))
            {
                path.Path = new OSPath(newPath.WinPath + path.Path.WinPath.Substring(oldPath.Length));
                path.VolumeId = newVolumeId;
            }

            storedPath.Path = newPath;
            storedPath.VolumeId = newVolumeId;
        }

        /// <summary>
        /// Every non-empty path is below the empty path (the volume root).
        /// </summary>
        private static bool IsBelow(string path, string parentPath)
        {
            return path.Length > parentPath.Length
                && path.StartsWith(parentPath, StringComparison.Ordinal)
                && (parentPath.Length == 0 || path[parentPath.Length] == '\\' || path[parentPath.Length] == '/'
                    || parentPath.EndsWith("\\", StringComparison.Ordinal) || parentPath.EndsWith("/", StringComparison.Ordinal));
        }

        private DBRefFolderNodeWrapper CreateFolderNode(DBRefFolderWrapper folder)
        {
            Tables.Paths.TryGetValue(folder.PathId, out var path);
            var node = new DBRefFolderNodeWrapper { FolderWithPath = new DBFolderWithPath { DBFolder = ReadEntity(folder), DbPath = Clone(path) } };
            foreach (var child in Tables.Folders.Values.Where(x => x.ParentId == folder.Id).ToList())
            {
                node.Children.Add(CreateFolderNode(child));
            }

            return node;
        }

        private void SaveTreeNode(IFolderTreeNode node, DBVolumeWrapper volume)
        {
            if (node.RefFolder == null || !Tables.Folders.ContainsKey(node.RefFolder.Id))
            {
                var dbPath = FindOrAddPath(node.RelativePath ?? new OSPath(), volume.Id);
                var folder = Tables.Folders.Values.FirstOrDefault(x => x.PathId == dbPath.Id);
                if (folder == null)
                {
                    var parentId = node.Parent?.RefFolder?.Id ?? Tables.Folders.Values.First(x => x.ParentId == NoParentId).Id;
                    folder = new DBRefFolderWrapper { Id = NextId(), ParentId = parentId, PathId = dbPath.Id };
                    Tables.Folders[folder.Id] = folder;
                }

                node.RefFolder = ReadEntity(folder);
            }

            node.Path = Tables.Paths.TryGetValue(node.RefFolder.PathId, out var path) ? Clone(path) : node.Path;
            node.IsInitialized = true;
            foreach (var child in node.Children)
            {
                SaveTreeNode(child, volume);
            }
        }
    }
}
