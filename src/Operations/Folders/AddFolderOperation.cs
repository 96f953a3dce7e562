/*
 * Creates a folder record under a parent folder id on a volume and returns the DBContext's
 * folder-with-path result.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Folders
{
    internal class AddFolderOperation : DBOperation<DBFolderWithPath>
    {
        internal string Name { get; }

        internal OSPath Path { get; }

        internal long ParentId { get; }

        internal DBVolumeWrapper Volume { get; }

        public AddFolderOperation(string name, OSPath path, long parentId, DBVolumeWrapper volume)
        {
            Name = name;
            Path = path;
            ParentId = parentId;
            Volume = volume;
        }

        public override DBFolderWithPath Execute(DBContext operationManager)
        {
            // DBContext takes the parent id before the path, the reverse of this constructor's
            // order.
            return operationManager.AddFolder(Name, ParentId, Path, Volume);
        }
    }
}
