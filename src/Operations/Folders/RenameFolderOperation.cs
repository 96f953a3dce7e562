/*
 * Renames or moves a folder record. Execute reads the folder's current path and old volume from
 * FolderNodeModel.FolderPathModel, passes them with the new volume and path, and returns the
 * folder tree wrapper that the DBContext gives back.
 */
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Operations.Folders
{
    internal class RenameFolderOperation : DBOperation<DBRefFolderTreeWrapper>
    {
        internal FolderNodeModel FolderModel { get; }

        internal DBVolumeWrapper NewVolume { get; }

        internal OSPath NewPath { get; }

        public RenameFolderOperation(FolderNodeModel folderModel, DBVolumeWrapper newVolume, OSPath newPath)
        {
            FolderModel = folderModel;
            NewVolume = newVolume;
            NewPath = newPath;
        }

        public override DBRefFolderTreeWrapper Execute(DBContext operationManager)
        {
            var folderPath = FolderModel.FolderPathModel;
            return operationManager.RenameFolder(FolderModel.DBFolder, folderPath.DBPath, folderPath.Volume.DBVolume, NewVolume, NewPath);
        }
    }
}
