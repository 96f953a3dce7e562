// Stand-in for the folder, path, volume, album, smart filter and favourite entities of DBCoreWinWrapper (outside native database wrapper): working replacement, records of DBReactorWrapper's tables.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// A relative (volume-less) path as stored in the catalog. Immutable, so records can share it.
    /// </summary>
    public class OSPath
    {
        public string WinPath { get; }

        public OSPath()
            : this(string.Empty)
        {
        }

        [JsonConstructor]
        public OSPath(string winPath)
        {
            WinPath = winPath ?? string.Empty;
        }

        public override string ToString() => WinPath;
    }

    /// <summary>
    /// A row that can carry a favourite alias. FavoriteAlias is filled when the row is read.
    /// </summary>
    public abstract class DBBaseEntity
    {
        public long Id { get; set; }

        [JsonIgnore]
        public abstract DBEntityTypeEnum EntityType { get; }

        [JsonIgnore]
        public DBFavoriteAliasWrapper FavoriteAlias { get; set; }
    }

    public abstract class DBFolderWrapper : DBBaseEntity
    {
        public long ParentId { get; set; }
    }

    /// <summary>
    /// A catalog folder. The root folder has ParentId -1 and PathId -1.
    /// </summary>
    public class DBRefFolderWrapper : DBFolderWrapper
    {
        public override DBEntityTypeEnum EntityType => DBEntityTypeEnum.RefFolder;

        public long PathId { get; set; }
    }

    public abstract class DBCollectionWrapper : DBBaseEntity
    {
        public long ParentId { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// An album. The root album has ParentId -1.
    /// </summary>
    public class DBFilterWrapper : DBCollectionWrapper
    {
        public override DBEntityTypeEnum EntityType => DBEntityTypeEnum.Filter;
    }

    /// <summary>
    /// A smart filter: FilterConditions is JSON with "userAttributesCondition" and
    /// "exivAttributesCondition" expressions over the image attribute columns.
    /// </summary>
    public class DBSmartFilterWrapper : DBCollectionWrapper
    {
        public override DBEntityTypeEnum EntityType => DBEntityTypeEnum.SmartFilter;

        public string Identifier { get; set; }

        public string FilterConditions { get; set; }
    }

    public class DBFavoriteAliasWrapper
    {
        public long Id { get; set; }

        public DBEntityTypeEnum EntityType { get; set; }

        public long EntityId { get; set; }

        public float Order { get; set; }

        public bool IsFavorite { get; set; } = true;

        public DBFavoriteAliasWrapper()
        {
        }

        public DBFavoriteAliasWrapper(DBEntityTypeEnum entityType, long entityId, float order)
        {
            EntityType = entityType;
            EntityId = entityId;
            Order = order;
        }
    }

    public class DBVolumeWrapper
    {
        public int Id { get; set; }

        public string Guid { get; set; }

        public string Info { get; set; }
    }

    public class DBPathWrapper
    {
        public long Id { get; set; }

        public OSPath Path { get; set; } = new OSPath();

        public long VolumeId { get; set; }
    }

    public class DBFolderWithPath
    {
        public DBRefFolderWrapper DBFolder { get; set; }

        public DBPathWrapper DbPath { get; set; }
    }

    public class DBRefFolderNodeWrapper
    {
        public DBFolderWithPath FolderWithPath { get; set; }

        public List<DBRefFolderNodeWrapper> Children { get; } = new List<DBRefFolderNodeWrapper>();
    }

    public class DBRefFolderTreeWrapper
    {
        public DBRefFolderNodeWrapper RootNode { get; set; }
    }

    /// <summary>
    /// A folder tree to store: DBReactorWrapper.SaveAndFetchTree writes Path, RefFolder and
    /// IsInitialized back into every node.
    /// </summary>
    public interface IFolderTreeNode
    {
        bool IsInitialized { get; set; }

        List<long> ExistingFolderIds { get; }

        IEnumerable<ImageMetadata> Images { get; set; }

        DBPathWrapper Path { get; set; }

        DBRefFolderWrapper RefFolder { get; set; }

        IEnumerable<IFolderTreeNode> Children { get; }

        DirectoryInfo Directory { get; set; }

        OSPath RelativePath { get; set; }

        IFolderTreeNode Parent { get; set; }
    }
}
