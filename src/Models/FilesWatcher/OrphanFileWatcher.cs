/*
 * Watches one image file and turns its rename and delete notifications into Renamed and Deleted
 * events that carry the image model. It builds a SingleFileWatcher on the file's containing
 * folder, filtered by the file name, and passes the shared FolderWatcherContext and ignore-path
 * provider through to it. Disposing releases that inner watcher.
 */
using System;
using System.IO;
using Common.Core.Interfaces;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.FilesWatcher.EventArgs;
using Sydalin.DAM.Core.Models.FilesWatcher.Watchers;

namespace Sydalin.DAM.Core.Models.FilesWatcher
{
    class OrphanFileWatcher : IDisposable
    {
        public IDAMImageModel OrphanImage { get; }
        public event Action<OrphanFileRenamedArgs> Renamed;
        public event Action<OrphanFileDeletedArgs> Deleted;
        
        private SingleFileWatcher _watcher;
        
        public OrphanFileWatcher(IDAMImageModel imageModel, FolderWatcherContext folderWatcherContext, IIgnorePathsProvider ignorePathsProvider)
        {
            OrphanImage = imageModel.OrThrowIfNull(nameof(imageModel));
            InitWatcher(folderWatcherContext, ignorePathsProvider);
        }

        public void Dispose()
        {
            _watcher?.Dispose();
        }
        
        private void InitWatcher(FolderWatcherContext context, IIgnorePathsProvider ignorePathsProvider)
        {
            // The folder and the file-name filter both come from the image's current path, so only
            // this file's changes come through.
            var path                   = OrphanImage.GetPath();
            var containingFolder       = path.PathToContainingFolder;
            var containingFolderFilter = path.FileName;

            _watcher = new SingleFileWatcher(containingFolder, containingFolderFilter, context, ignorePathsProvider);
            _watcher.FileRenamed += OnFileRenamed;
            _watcher.FileDeleted += OnFileDeleted;
        }

        /// <summary>
        /// Only the file-name part of newName becomes the new filter, because the watched folder
        /// stays the same.
        /// </summary>
        private void OnFileRenamed(string oldName, string newName)
        {
            // The watcher follows the file to its new name, as the root folder watcher follows its folder.
            _watcher.SetFilter(Path.GetFileName(newName));
            var args = new OrphanFileRenamedArgs(OrphanImage, oldName, newName);
            // With no subscribers the rename is dropped, but the filter has already moved to the
            // new name.
            Renamed?.Invoke(args);
        }

        private void OnFileDeleted(string path)
        {
            var args = new OrphanFileDeletedArgs(OrphanImage, path);
            Deleted?.Invoke(args);
        }
    }
}
