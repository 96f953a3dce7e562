namespace Sydalin.DAM.Core.Enums
{
    /// <summary>
    /// How an image set change is applied to a list.
    /// </summary>
    public enum ImagesUpdateModeEnum
    {
        Replace,
        Add,
        Remove,
        // The gallery is cleared and refilled: the same mode as Replace.
        Reset = Replace
    }
}
