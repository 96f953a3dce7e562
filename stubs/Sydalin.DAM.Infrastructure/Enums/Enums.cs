// Stand-in for Sydalin.DAM.Infrastructure.Enums (outside DAM framework): working replacement, enums as src/ uses them; names that src/ spells two ways are aliases of one value.
using System;

namespace Sydalin.DAM.Infrastructure.Enums
{
    public enum RawJpgPairDisplayOptions
    {
        ShowAll = 0,
        Everything = ShowAll,
        Disabled = ShowAll,
        None = ShowAll,
        RawOnly = 1,
        JpgOnly = 2,
        JpegOnly = JpgOnly
    }

    /// <summary>
    /// Stored as the Marker attribute of an image.
    /// </summary>
    public enum ImageFlagType
    {
        None = 0,
        NoFlag = None,
        Flag = 1,
        Pick = Flag,
        Picked = Flag,
        Reject = 2,
        Rejected = Reject
    }

    /// <summary>
    /// Stored as the Color attribute of an image.
    /// </summary>
    public enum ImageColorType
    {
        NoColor = 0,
        Red = 1,
        Yellow = 2,
        Green = 3,
        Blue = 4,
        Purple = 5
    }

    /// <summary>
    /// Simple (None) is an image without a partner; a paired JPEG is JpgWithRaw (Jpg, Jpeg) and
    /// its partner is Raw.
    /// </summary>
    public enum RawJpgType
    {
        Simple = 0,
        None = Simple,
        Raw = 1,
        JpgWithRaw = 2,
        Jpg = JpgWithRaw,
        Jpeg = JpgWithRaw
    }

    [Flags]
    public enum FilterTypeEnum
    {
        None = 0,
        AllPhotos = 1 << 0,
        Picks = 1 << 1,
        Rejects = 1 << 2,
        NoFlags = 1 << 3,
        Unstarred = 1 << 4,
        OneStar = 1 << 5,
        TwoStars = 1 << 6,
        ThreeStars = 1 << 7,
        FourStars = 1 << 8,
        FiveStars = 1 << 9,
        Uncolored = 1 << 10,
        ColorRed = 1 << 11,
        ColorYellow = 1 << 12,
        ColorGreen = 1 << 13,
        ColorBlue = 1 << 14,
        ColorPurple = 1 << 15,
        Edited = 1 << 16,
        Unedited = 1 << 17
    }

    public enum BackupFrequencyEnum
    {
        Weekly,
        Monthly
    }

    public enum SortTypeEnum
    {
        ByDate,
        ByLastModifiedDate,
        ByImportDate,
        ByRating,
        ByFlagType,
        ByColorMark,
        ByName,
        ByExtension,
        BySize,
        ByTrashedDate
    }
}
