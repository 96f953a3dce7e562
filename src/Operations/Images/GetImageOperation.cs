/*
 * Looks up one image record by its folder's path wrapper and its file name.
 */
using System.IO;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Operations.Images
{
    internal class GetImageOperation : DBOperation<IDBImageWrapper>
    {
        internal string FullPath { get; }

        internal FolderPathModel DirectoryPath { get; }

        public GetImageOperation(string fullPath, FolderPathModel directoryPath)
        {
            FullPath = fullPath;
            DirectoryPath = directoryPath;
        }

        public override IDBImageWrapper Execute(DBContext operationManager)
        {
            // Only the name part of FullPath forms the key, so for Photos\trip\x.jpg just x.jpg is
            // sent. The folder comes from DirectoryPath's path wrapper, not from FullPath.
            return operationManager.GetImage(DirectoryPath.DBPath, Path.GetFileName(FullPath));
        }
    }
}
