/*
 * Two message kinds, with the hierarchy names defined as aliases that share the same underlying
 * values.
 */
namespace Sydalin.DAM.Core.Enums
{
    public enum LocateFolderMessageEnum
    {
        SubfoldersExist,
        OpenedImagesExist,
        FolderInHierarchyAlreadyExists = SubfoldersExist,
        FolderInHierarchyIsLoadedAlready = OpenedImagesExist
    }
}
