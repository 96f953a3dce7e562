// Stand-in for Common.Infrastructure.Enums.NodeTypeEnum (outside framework): working replacement, the node kinds src/ uses.
namespace Common.Infrastructure.Enums
{
    public enum NodeTypeEnum
    {
        Navigation,
        FolderNode,
        Collection,
        SmartFilter,
        IntelligentSearch,
        Calendar,
        TimeStamp,
        RecentEdits,
        RecentSearches,
        OpenedImages,
        UserShortcut,
        Filter,
        // Names the guards use for the same node kinds (folder nodes, user collections).
        Folder = FolderNode,
        Album = Collection,
        UserCollection = Collection
    }
}
