/*
 * Watches a root folder on two levels and re-raises the changes as Renamed, Created and Deleted
 * events tagged with the root FolderNodeModel. One DirectoryWatcher covers the entries inside the
 * folder with a "*.*" filter. A second one sits on the parent folder, filtered to the root's own
 * name, so the creation, deletion or renaming of the root itself is reported too. When the model
 * raises NodeRenamed, both watchers are pointed at the new path. Both watchers share the given
 * FolderWatcherContext and ignore-path provider.
 */
using System;
using System.IO;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.FilesWatcher.EventArgs;
using Sydalin.DAM.Core.Models.FilesWatcher.Watchers;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Models.FilesWatcher
{
    class RootFolderWatcher : IDisposable
    {
        public FolderNodeModel RootFolder { get; }
        
        private DirectoryWatcher _directoryWatcher;
        /// <summary>
        /// Null when the root has no parent directory, as for a drive root; every use of it is
        /// null-conditional.
        /// </summary>
        private DirectoryWatcher _rootDirectoryWatcher;

        public RootFolderWatcher(FolderNodeModel folderModel, FolderWatcherContext folderWatcherContext, IIgnorePathsProvider ignorePathsProvider)
        {
            RootFolder = folderModel.OrThrowIfNull(nameof(folderModel));
            RootFolder.NodeRenamed += OnRootNodeRenamed;
            InitWatcher(folderWatcherContext, ignorePathsProvider);
            InitRootWatcher(folderWatcherContext, ignorePathsProvider);
        }

        public void Dispose()
        {
            _directoryWatcher?.Dispose();
            _rootDirectoryWatcher?.Dispose();
        }

        public event Action<ItemRenamedArgs> Renamed;
        public event Action<ItemCreatedArgs> Created;
        public event Action<ItemDeletedArgs> Deleted;

        private void InitWatcher(FolderWatcherContext context, IIgnorePathsProvider ignorePathsProvider)
        {
            _directoryWatcher = new DirectoryWatcher(RootFolder.Path, "*.*", WatcherActionEnum.CreateDeleteRename, context, ignorePathsProvider);
            _directoryWatcher.FileRenamed += OnFileRenamed;
            _directoryWatcher.FileCreated += OnFileCreated;
            _directoryWatcher.FileDeleted += OnFileDeleted;
        }

        private void InitRootWatcher(FolderWatcherContext context, IIgnorePathsProvider ignorePathsProvider)
        {
            var parentFolder = new DirectoryInfo(RootFolder.Path).Parent?.FullName;
            if (parentFolder != null)
            {
                // The filter is the root's last path segment. For example, D:\Photos\Trips gives
                // the parent D:\Photos and the filter Trips.
                var folder = Path.GetFileName(RootFolder.Path);
                _rootDirectoryWatcher = new DirectoryWatcher(parentFolder, folder, WatcherActionEnum.CreateDeleteRename, context, ignorePathsProvider);
                _rootDirectoryWatcher.FileRenamed += OnRootRenamed;
                _rootDirectoryWatcher.FileDeleted += OnFileDeleted;
                _rootDirectoryWatcher.FileCreated += OnFileCreated;
            }
        }

        /// <summary>
        /// The name argument is ignored; the new location is read back from RootFolder.Path, which
        /// therefore has to hold the renamed path by the time this runs.
        /// </summary>
        private void OnRootNodeRenamed(string name)
        {
            _directoryWatcher.SetPathToDirectory(RootFolder.Path);
            var directoryName = Path.GetFileName(RootFolder.Path);
            _rootDirectoryWatcher?.SetFilter(directoryName);
        }

        private void OnFileRenamed(string oldName, string newName)
        {
            var args = new ItemRenamedArgs(RootFolder, oldName, newName);
            Renamed?.Invoke(args);
        }

        private void OnFileCreated(string path)
        {
            var args = new ItemCreatedArgs(RootFolder, path);
            Created?.Invoke(args);
        }

        private void OnFileDeleted(string path)
        {
            var args = new ItemDeletedArgs(RootFolder, path);
            Deleted?.Invoke(args);
        }

        private void OnRootRenamed(string oldName, string newName)
        {
            // Skipped when the new full path already equals RootFolder.Path, that is, when the
            // model already points at it. Any other parent-level rename is passed on like an inner
            // rename.
            if (newName == RootFolder.Path)
            {
                return;
            }

            var args = new ItemRenamedArgs(RootFolder, oldName, newName);
            Renamed?.Invoke(args);
        }
    }
}
