/*
 * Names the built-in smart filters and views; Unknown comes first, so it is the default zero
 * value.
 */
namespace Sydalin.DAM.Core.Enums
{
    public enum DefaultSmartFiltersEnum
    {
        Unknown,
        Root,
        AllPhotos,
        Trash,
        Picked,
        Rejected,
        RecentAdded,
        RecentEdits,
        Rated,
        Unflagged,
        OpenedImages,
        OnThisDay,
        LostEdits,
        Search,
    }
}
