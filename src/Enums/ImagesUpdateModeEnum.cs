namespace Sydalin.DAM.Core.Enums
{
    /// <summary>
    /// How an image set change is applied to a list.
    /// </summary>
    public enum ImagesUpdateModeEnum
    {
        Replace,
        Add,
        Remove
    }
}
