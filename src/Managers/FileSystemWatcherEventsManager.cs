/*
 * Keeps file-system watchers in step with the node tree and turns their events into model updates.
 * The constructor subscribes to the node manager's add and remove events for root folders and for
 * images without a folder. For each accessible root folder it creates a RootFolderWatcher, and for
 * each such image an OrphanFileWatcher; all watchers share one FolderWatcherContext. Renames go to
 * the file or folder events processor. Creations and deletions make the containing folder model
 * refresh its content, and those models are remembered so Stop can end the refresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Core.Interfaces;
using Common.Files.Helpers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.FileSystem.EventsProcessors;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.FilesWatcher;
using Sydalin.DAM.Core.Models.FilesWatcher.EventArgs;
using Sydalin.DAM.Core.Models.Import;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;

namespace Sydalin.DAM.Core.Managers
{
    public class FileSystemWatcherEventsManager: IRestartable
    {
        #region Private variables

        /// <summary>
        /// One entry per accepted root folder; nothing checks for an existing watcher before
        /// adding, so a folder added twice gets two watchers and one removal disposes only the
        /// first.
        /// </summary>
        private readonly List<RootFolderWatcher> _rootFolderWatchers = new List<RootFolderWatcher>();
        private readonly List<OrphanFileWatcher> _orphanFileWatchers = new List<OrphanFileWatcher>();
        /// <summary>
        /// Folder models whose content refresh was started by a create or delete event; Stop calls
        /// StopUpdateContent on each one and then empties the set.
        /// </summary>
        private readonly HashSet<FolderNodeModel> _selfValidatingFolderModels = new HashSet<FolderNodeModel>();
        private readonly FileSystemManager _fileSystemManager;
        private readonly EventsProcessor _fileEventsProcessor;
        private readonly EventsProcessor _folderEventsProcessor;
        /// <summary>
        /// Shared by every watcher created here; Stop and Restart act on this context rather than
        /// on each watcher.
        /// </summary>
        private readonly FolderWatcherContext _folderWatcherContext;
        private readonly IIgnorePathsProvider _ignorePathsProvider;
        private readonly object _syncRoot = new object();

        #endregion

        #region Public properties

        /// <summary>
        /// True, если FileSystemWatcher включен, Иначе - false
        /// </summary>
        public bool IsRunning { get; private set; }

        #endregion

        #region Constructors

        public FileSystemWatcherEventsManager(
            FileSystemManager fileSystemManager,
            INodeManager nodeManager,
            IImagesManager imagesManager,
            DAMStorage storage,
            IFolderImporter folderImporter,
            IIgnorePathsProvider ignorePathsProvider)
        {
            _fileSystemManager = fileSystemManager.OrThrowIfNull(nameof(fileSystemManager));
            // The validated node manager is kept in the parameter because it is only needed here,
            // for the subscriptions below and for the file events processor.
            nodeManager = nodeManager.OrThrowIfNull(nameof(nodeManager));
            _ignorePathsProvider = ignorePathsProvider.OrThrowIfNull(nameof(ignorePathsProvider));

            _folderWatcherContext = new FolderWatcherContext();
            _fileEventsProcessor = new FileEventsProcessor(nodeManager, imagesManager, storage);
            _folderEventsProcessor =  new FolderEventsProcessor(storage, folderImporter);

            nodeManager.RootFolderAdded += OnRootFolderAdded;
            nodeManager.RootFolderRemoved += OnRootFolderRemoved;
            nodeManager.ImportForQuickEditsManager.ImagesWithoutFolderAdded += OnImagesWithoutFolderAdded;
            nodeManager.ImagesWithoutFolderRemoved += OnImagesWithoutFolderRemoved;

            // Running is reported from construction on, even though no watcher exists until the
            // node manager raises its first add event.
            IsRunning = true;
        }

        #endregion

        #region Public methods

        public void Stop()
        {
            lock (_syncRoot)
            {
                if (IsRunning)
                {
                    // The context is stopped before the watchers are disposed and the lists
                    // cleared, all under the lock, so a second call finds IsRunning false and does
                    // nothing.
                    _folderWatcherContext.Stop();

                    _rootFolderWatchers.ForEach(watcher => watcher.Dispose());
                    _rootFolderWatchers.Clear();

                    _orphanFileWatchers.ForEach(watcher => watcher.Dispose());
                    _orphanFileWatchers.Clear();

                    foreach (var folderModel in _selfValidatingFolderModels)
                    {
                        folderModel.StopUpdateContent();
                    }

                    _selfValidatingFolderModels.Clear();

                    IsRunning = false;
                }
            }
        }

        public void Restart()
        {
            lock (_syncRoot)
            {
                // Only the shared context is restarted and the flag set; the watcher lists emptied
                // by Stop are refilled only by later add events from the node manager.
                _folderWatcherContext.Restart();

                IsRunning = true;
            }
        }
        #endregion

        #region Private methods

        private void OnRootFolderAdded(FolderNodeModel folderModel)
        {
            // A null folder, or one whose path model is missing or inaccessible, gets no watcher,
            // so a later removal of it finds nothing to dispose.
            if (IsCorrectFolderModel(folderModel))
            {
                AddRootFolderWatcher(folderModel);
            }
        }

        private void OnRootFolderRemoved(FolderNodeModel folderModel)
        {
            RemoveRootFolderWatcher(folderModel);
        }

        private void OnImagesWithoutFolderAdded(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            AddOrphanFileWatchers(imageModels);
        }

        private void OnImagesWithoutFolderRemoved(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            RemoveOrphanFileWatchers(imageModels);
        }

        private void AddRootFolderWatcher(FolderNodeModel folderModel)
        {
            var folderWatcher = new RootFolderWatcher(folderModel, _folderWatcherContext, _ignorePathsProvider);
            _rootFolderWatchers.Add(folderWatcher);

            folderWatcher.Renamed       += OnItemRenamed;
            folderWatcher.Created       += OnItemCreated;
            folderWatcher.Deleted       += OnItemDeleted;

            // The lambda ignores its argument and uses the captured model, so a root folder that
            // later gets a parent loses its watcher.
            folderModel.ParentChanged += (_) =>
            {
                FolderModelOnParentChanged(folderModel);
            };
        }

        private void RemoveRootFolderWatcher(FolderNodeModel folderModel)
        {
            // Only the first watcher whose RootFolder equals the model is removed and disposed; if
            // none matches, the call does nothing.
            var folderWatcher = _rootFolderWatchers?.FirstOrDefault(element => element.RootFolder == folderModel);

            if (folderWatcher != null)
            {
                _rootFolderWatchers.Remove(folderWatcher);
                folderWatcher.Dispose();
            }
        }

        private void AddOrphanFileWatchers(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            foreach (var imageModel in imageModels)
            {
                // One watcher per image, each raising only rename and delete events.
                var orphanWatcher = new OrphanFileWatcher(imageModel, _folderWatcherContext, _ignorePathsProvider);
                _orphanFileWatchers.Add(orphanWatcher);
                orphanWatcher.Renamed += OnOrphanRenamed;
                orphanWatcher.Deleted += OnOrphanDeleted;
            }
        }

        private void RemoveOrphanFileWatchers(IReadOnlyCollection<IDAMImageModel> imageModels)
        {
            foreach (var imageModel in imageModels)
            {
                // Matched by the watcher's OrphanImage; images without a watcher are skipped.
                var orphanWatcher = _orphanFileWatchers?.FirstOrDefault(element => element.OrphanImage == imageModel);

                if (orphanWatcher != null)
                {
                    _orphanFileWatchers.Remove(orphanWatcher);
                    orphanWatcher.Dispose();
                }
            }
        }

        private void OnItemCreated(ItemCreatedArgs args)
        {
            try
            {
                var rootFolder = args.RootFolder;
                // The refresh targets the parent of the new item, for example C:\Photos\Trips for
                // C:\Photos\Trips\a.jpg, searched for under the event's root folder.
                var folderPath = Path.GetDirectoryName(args.Path);

                var folderModel = SearchModelHelper.FindFolderModel(rootFolder, folderPath);
                if (folderModel != null)
                {
                    folderModel.StartUpdateContent();
                    // The set keeps each model once, so Stop ends each refresh once however many
                    // events started it.
                    if (!_selfValidatingFolderModels.Contains(folderModel))
                    {
                        _selfValidatingFolderModels.Add(folderModel);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged as a warning and not rethrown, so one failed event does
                // not stop later ones from being handled.
                Log.Warning(e);
            }
        }

        private void OnItemRenamed(ItemRenamedArgs renamedArgs)
        {
            try
            {
                var newName = renamedArgs.NewName;
                var oldName = renamedArgs.OldName;
                var folderModel = renamedArgs.FolderModel;

                // Whether the item is a folder is decided from the new name only.
                var isDirectory = FileSystemHelper.IsDirectory(newName);

                if (isDirectory)
                {
                    _folderEventsProcessor.Rename(folderModel, oldName, newName);
                }
                else if (_fileSystemManager.CanRenameFile(oldName) && _fileSystemManager.CanRenameFile(newName))
                {
                    _fileEventsProcessor.Rename(folderModel, oldName, newName);
                }
            }
            catch (Exception e)
            {
                Log.Warning(e);
            }
        }

        private void OnItemDeleted(ItemDeletedArgs args)
        {
            try
            {
                var rootFolder = args.RootFolder;

                // A deletion of the watched root itself, compared ignoring case, only refreshes
                // the root's accessibility; any other path refreshes its parent folder as in
                // OnItemCreated.
                if (rootFolder.Path.EqualsIgnoreCase(args.Path))
                {
                    rootFolder.RefreshAccessibility();
                }
                else
                {
                    var folderPath = Path.GetDirectoryName(args.Path);
                    var folderModel = SearchModelHelper.FindFolderModel(rootFolder, folderPath);
                    if (folderModel != null)
                    {
                        folderModel.StartUpdateContent();
                        if (!_selfValidatingFolderModels.Contains(folderModel))
                        {
                            _selfValidatingFolderModels.Add(folderModel);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(e);
            }
        }

        private void OnOrphanRenamed(OrphanFileRenamedArgs renamedArgs)
        {
            try
            {
                var newName = renamedArgs.NewName;
                var oldName = renamedArgs.OldName;

                if (_fileSystemManager.CanRenameFile(oldName) &&
                    _fileSystemManager.CanRenameFile(newName))
                {
                    // Orphan renames follow the same rule as folder file renames: both names must
                    // pass CanRenameFile.
                    _fileEventsProcessor.RenameOrphan(renamedArgs.ImageModel, oldName, newName);
                }
            }
            catch (Exception e)
            {
                Log.Warning(e);
            }
        }

        private void OnOrphanDeleted(OrphanFileDeletedArgs args)
        {
            try
            {
                _fileEventsProcessor.DeleteOrphan(args.ImageModel, args.Path);
            }
            catch (Exception e)
            {
                Log.Warning(e);
            }
        }

        private void FolderModelOnParentChanged(FolderNodeModel folderModel)
        {
            // A null model gives null, which is not equal to false, so the watcher is removed only
            // for a non-null model that is no longer a root node.
            if (folderModel?.IsRootNode == false)
            {
                RemoveRootFolderWatcher(folderModel);
            }
        }

        private static bool IsCorrectFolderModel(FolderNodeModel folderModel)
        {
            if (folderModel == null)
            {
                return false;
            }

            // Accepted only when the path model exists and reports itself accessible; a null
            // IsAccessible result counts as not accessible.
            return folderModel.FolderPathModel?.IsAccessible == true;
        }

        #endregion
    }
}
