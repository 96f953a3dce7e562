// Stand-in for the enums and the exception of DBCoreWinWrapper (outside native database wrapper): working replacement, as src/ uses them.
using System;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// The built-in smart filters. DBReactorWrapper.GetDefaultSmartFilterId gives each its fixed id.
    /// </summary>
    public enum DefaultSmartFiltersEnum
    {
        Root,
        AllPhotos,
        OnThisDay,
        Trash,
        Picked,
        Rejected,
        RecentAdded,
        RecentEdits,
        Rated,
        Unflagged,
        OpenedImages,
        LostEdits,
        Search,
        Unknown
    }

    public enum NormalizeTableType
    {
        NormalizeByOrder
    }

    /// <summary>
    /// Which attribute table a select clause reads.
    /// </summary>
    public enum ClauseAttributesEnum
    {
        UserAttribute,
        Exiv
    }

    /// <summary>
    /// The table an entity (and so its favourite alias) belongs to.
    /// </summary>
    public enum DBEntityTypeEnum
    {
        RefFolder,
        Filter,
        SmartFilter
    }

    public class DBCoreException : Exception
    {
        public DBCoreException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
