/*
 * Names a file-system operation on items, with None as the default.
 */
namespace Sydalin.DAM.Core.Enums
{
    public enum FileSystemOperationEnum
    {
        None,
        Delete,
        Move
    }
}
