/*
 * Lists the three search kinds: file name, folder node, month.
 */
namespace Sydalin.DAM.Core.Enums
{
    public enum SearchType
    {
        FileName,
        FolderNode,
        Month
    }
}
