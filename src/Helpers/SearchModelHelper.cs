using System;
using System.IO;
using System.Linq;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Helpers
{
    /// <summary>
    /// Finds folder and image models in the catalog tree by path. Paths are compared without a
    /// trailing separator and ignoring case. Every method returns null or false when nothing
    /// matches.
    /// </summary>
    internal static class SearchModelHelper
    {
        /// <summary>
        /// Walks down from root only through folders whose path leads to the wanted path, and
        /// returns the folder with exactly that path; root itself counts too.
        /// </summary>
        public static FolderNodeModel FindFolderModel(FolderNodeModel root, string path)
        {
            if (root == null || string.IsNullOrEmpty(path))
            {
                return null;
            }

            if (IsSamePath(root.Path, path))
            {
                return root;
            }

            foreach (var child in root.Children.GetSafeCopy().OfType<FolderNodeModel>())
            {
                if (IsSameOrParentPath(child.Path, path))
                {
                    var folder = FindFolderModel(child, path);
                    if (folder != null)
                    {
                        return folder;
                    }
                }
            }

            return null;
        }

        public static FolderNodeModel FindFolderModel(FolderNodeModel root, DirectoryInfo directory)
        {
            return FindFolderModel(root, directory?.FullName);
        }

        /// <summary>
        /// Looks through every folder below root, whatever its place in the tree, for the catalog
        /// folder with exactly this path. Root itself is not a candidate.
        /// </summary>
        public static FolderNodeModel GetExistingRefFolder(FolderNodeModel root, string path)
        {
            if (root == null || string.IsNullOrEmpty(path))
            {
                return null;
            }

            foreach (var child in root.Children.GetSafeCopy().OfType<FolderNodeModel>())
            {
                var folder = IsSamePath(child.Path, path) ? child : GetExistingRefFolder(child, path);
                if (folder != null)
                {
                    return folder;
                }
            }

            return null;
        }

        public static FolderNodeModel GetExistingRefFolder(FolderNodeModel root, DirectoryInfo directory)
        {
            return GetExistingRefFolder(root, directory?.FullName);
        }

        /// <summary>
        /// An image of the folder itself (visible or trashed) stored at the given file path.
        /// </summary>
        public static IDAMImageModel FindImageModel(FolderNodeModel folder, string fullPath)
        {
            if (folder == null || string.IsNullOrEmpty(fullPath))
            {
                return null;
            }

            return folder.Images
                         .Union(folder.GetTrashedImages())
                         .FirstOrDefault(x => IsSamePath(x.GetPath().PathToFile, fullPath));
        }

        /// <summary>
        /// True when a folder other than folderModel and its subfolders already covers the path:
        /// it has the same path, lies above it or lies below it. Used before pointing folderModel
        /// at a new directory, so one directory never appears twice in the catalog.
        /// </summary>
        public static bool SearchIsAnyRefFolderInHierarchyExists(RootFolderNodeModel root, FolderNodeModel folderModel, string path)
        {
            if (root == null || string.IsNullOrEmpty(path))
            {
                return false;
            }

            return IsAnyFolderInHierarchy(root, folderModel, path);
        }

        /// <summary>
        /// True when some folder of the tree holds the image's path record.
        /// </summary>
        public static bool IsImageBelongsToAnyFolder(FolderNodeModel root, IDAMImageModel image)
        {
            if (root == null || image == null)
            {
                return false;
            }

            return root.Children.GetSafeCopy()
                       .OfType<FolderNodeModel>()
                       .Any(x => x.PathId == image.PathId || IsImageBelongsToAnyFolder(x, image));
        }

        private static bool IsAnyFolderInHierarchy(FolderNodeModel parent, FolderNodeModel excludedFolder, string path)
        {
            foreach (var child in parent.Children.GetSafeCopy().OfType<FolderNodeModel>())
            {
                if (child == excludedFolder)
                {
                    continue;
                }

                if (IsSameOrParentPath(child.Path, path) || IsSameOrParentPath(path, child.Path)
                    || IsAnyFolderInHierarchy(child, excludedFolder, path))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IsSamePath(string first, string second)
        {
            if (first == null || second == null)
            {
                return false;
            }

            return string.Equals(TrimPath(first), TrimPath(second), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when path equals parentPath or lies below it; "C:\a" is not a parent of "C:\ab".
        /// </summary>
        private static bool IsSameOrParentPath(string parentPath, string path)
        {
            if (parentPath == null || path == null)
            {
                return false;
            }

            var parent = TrimPath(parentPath);
            var child = TrimPath(path);
            return string.Equals(parent, child, StringComparison.OrdinalIgnoreCase)
                   || child.StartsWith(parent + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                   || child.StartsWith(parent + Path.AltDirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private static string TrimPath(string path)
        {
            return path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
