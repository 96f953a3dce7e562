/*
 * Checks whether a file can be renamed and builds command objects for file system work: moving or
 * renaming directories, sending paths to the recycle bin, moving an image into a folder node,
 * creating a subfolder, and organizing images with a folder structure organizer.
 */
using System.Collections.Generic;
using Sydalin.DAM.Core.FileSystem.Commands;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Managers
{
    /// <summary>
    /// Service to work with file system
    /// </summary>
    public interface IFileSystemManager
    {
        bool CanRenameFile(string path);

        MoveDirectoryCommand CreateMoveDirectoryCommand(string sourceDirPath, string newDirectoryPath, bool showProgress);
        MoveFilesToRecycleBinCommand CreateMoveFilesToRecycleBinCommand(IEnumerable<string> paths);
        MoveImageCommand CreateMoveImageCommand(IDAMImageModel image, FolderNodeModel destinationFolder);
        NewSubfolderCommand CreateNewSubfolderCommand(string path);
        OrganizeImagesCommand CreateOrganizeImagesCommand(IFolderStructureOrganizer foldersOrganizer, string sourcePath, FolderNodeModel destinationFolder);
        /// <summary>
        /// A rename comes back as a MoveDirectoryCommand, the same type returned for a directory
        /// move.
        /// </summary>
        MoveDirectoryCommand CreateRenameDirectoryCommand(string path, string newName);
    }
}
