/*
 * Renames or moves a path record. Execute passes the path wrapper and old volume from
 * FolderPathModel together with the new volume and path, and passes on RenamePath's bool result.
 */
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Operations.Paths
{
    internal class RenamePathOperation : DBOperation<bool>
    {
        internal FolderPathModel FolderPathModel { get; }

        internal DBVolumeWrapper NewVolume { get; }

        internal OSPath NewPath { get; }

        public RenamePathOperation(FolderPathModel folderPathModel, DBVolumeWrapper newVolume, OSPath newPath)
        {
            FolderPathModel = folderPathModel;
            NewVolume = newVolume;
            NewPath = newPath;
        }

        public override bool Execute(DBContext operationManager)
        {
            return operationManager.RenamePath(FolderPathModel.DBPath, FolderPathModel.Volume.DBVolume, NewVolume, NewPath);
        }
    }
}
