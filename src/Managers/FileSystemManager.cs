/*
 * Builds the file-system command objects for sending files to the recycle bin, moving or renaming
 * directories, creating subfolders, and moving or organizing images. Each command gets the
 * ignore-paths provider and task manager given to the constructor. The methods only compute paths
 * and create the commands; none of them runs a command. CanRenameFile is a plain suffix check on
 * the path.
 */
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.FileSystem.Commands;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers;
using Sydalin.DAM.Core.Models.Nodes;
using System.Collections.Generic;
using System.IO;

namespace Sydalin.DAM.Core.Managers
{
    public class FileSystemManager : IFileSystemManager
    {
        private readonly IIgnorePathsProvider _ignorePathsProvider;
        private readonly ITaskManager _taskManager;

        public FileSystemManager(IIgnorePathsProvider ignorePathsProvider, ITaskManager taskManager)
        {
            _ignorePathsProvider = ignorePathsProvider.OrThrowIfNull(nameof(ignorePathsProvider));
            _taskManager = taskManager.OrThrowIfNull(nameof(taskManager));
        }

        public MoveFilesToRecycleBinCommand CreateMoveFilesToRecycleBinCommand(IEnumerable<string> paths)
        {
            return new MoveFilesToRecycleBinCommand(_ignorePathsProvider, _taskManager, paths);
        }

        /// <summary>
        /// The new full path comes from DirectoryOperationsHelper, using the current path and the
        /// new name; a rename never shows progress.
        /// </summary>
        public MoveDirectoryCommand CreateRenameDirectoryCommand(string path, string newName)
        {
            var directoryPath = DirectoryOperationsHelper.GetNewDirectoryPath(path, newName);
            return new MoveDirectoryCommand(_ignorePathsProvider, _taskManager, path, directoryPath, showProgress: false);
        }

        public MoveDirectoryCommand CreateMoveDirectoryCommand(string sourceDirPath, string newDirectoryPath, bool showProgress)
        {
            return new MoveDirectoryCommand(_ignorePathsProvider, _taskManager, sourceDirPath, newDirectoryPath, showProgress);
        }

        public NewSubfolderCommand CreateNewSubfolderCommand(string path)
        {
            return new NewSubfolderCommand(_ignorePathsProvider, _taskManager, path);
        }

        /// <summary>
        /// The target keeps the image's file name and changes only the directory, so with
        /// destination folder D an image named a.jpg moves to D combined with a.jpg.
        /// </summary>
        public MoveImageCommand CreateMoveImageCommand(IDAMImageModel image, FolderNodeModel destinationFolder)
        {
            string destinationDirectory = destinationFolder.Path;
            string locationPath = image.GetPath().PathToFile;
            string newLocation = Path.Combine(destinationDirectory, image.GetFileName());
            return new MoveImageCommand(_ignorePathsProvider, _taskManager, locationPath, newLocation);
        }

        public OrganizeImagesCommand CreateOrganizeImagesCommand(IFolderStructureOrganizer foldersOrganizer, string sourcePath, FolderNodeModel destinationFolder)
        {
            return new OrganizeImagesCommand(_ignorePathsProvider, _taskManager, sourcePath, destinationFolder, foldersOrganizer);
        }

        /// <summary>
        /// Rejects paths ending in _original or _exiftool_tmp, the suffixes ExifTool gives its
        /// backup and temporary files; the check is case-sensitive.
        /// </summary>
        public bool CanRenameFile(string path)
        {
            return !path.EndsWith("_original") && !path.EndsWith("_exiftool_tmp");
        }
    }
}
