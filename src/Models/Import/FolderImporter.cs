/*
 * Drives folder imports into the node catalog. The dialog entry points pick a path and wrap it in
 * AddFolderParameters for AddNewFolderBase, which asks the node manager to create folders, runs
 * the collected image actions in parallel and refreshes the gallery. Runs with progress are
 * bracketed by the ShowProgress and HideProgress events, and both import paths publish
 * StartImportFolder before the work and FinishImportFolder after it. The node manager's
 * CreateAllNonAddedFolders event sends disk subfolders that have no node yet back through the same
 * path.
 */
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.DataModels.Abstract;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Web.Helpers;
using DBCoreWinWrapper.DBRootTableClasses.DBFolderClass;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Dialogs;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.FileSystem.Commands;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Import;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers;
using Sydalin.DAM.Core.Models.Import.Progress;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Infrastructure.Enums.Import;
using Sydalin.DAM.Infrastructure.Providers;
using Sydalin.DAM.Infrastructure.Settings;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Common.Infrastructure.Logics.Loggers;

namespace Sydalin.DAM.Core.Models.Import
{
    /// <summary>
    /// Imports image folder and adds it as root to a root folder 
    /// </summary>
    public class FolderImporter : IFolderImporter
    {
        /// <summary>
        /// Translated once, when the type is initialized, and reused as the caption of every
        /// progress run started here.
        /// </summary>
        public static readonly string CreatingImageGalleryText = "Creating Image Gallery…".Translate();

        private readonly INodeManager _nodeManager;
        private readonly IImagesManager _imagesManager;
        private readonly FileSystemManager _fileSystemManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly DAMStorage _storage;
        private readonly ImportOrganizersFactory _importOrganizersFactory;

        public FolderImporter(INodeManager nodeManager, 
            IImagesManager imagesManager, 
            FileSystemManager fileSystemManager, 
            IExifLoader exifLoader,
            DAMStorage storage,
            IEventAggregator eventAggregator)
        {
            // Every dependency except the event aggregator is null-checked, yet each import path
            // uses the aggregator.
            _nodeManager = nodeManager.OrThrowIfNull(nameof(nodeManager));
            _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));
            _fileSystemManager = fileSystemManager.OrThrowIfNull(nameof(fileSystemManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _eventAggregator = eventAggregator;
            _importOrganizersFactory = new ImportOrganizersFactory(exifLoader, nodeManager);

            // The subscription keeps this importer reachable from the node manager, and the
            // handler runs whenever the manager raises the event.
            _nodeManager.CreateAllNonAddedFolders += OnCreateAllNonAddedFolders;
        }

        #region Lifecycle
        /// <summary>
        /// Relinks an existing folder node to a path the user picks. The relink is tried only when
        /// no ref folder in the hierarchy uses the path, no open images come from it, and the user
        /// confirms. Declining the confirmation returns with no message.
        /// </summary>
        public void LocateFolderWithDialog(FolderNodeModel folderModel)
        {
            var locateFolderDialog = new LocateFolderDialog();

            if (ShowBrowseFolderDialog(out string folderPath) == DialogResult.OK)
            {
                bool isAnyRefFolderInHierarchy = SearchModelHelper.SearchIsAnyRefFolderInHierarchyExists(_storage.RootFolder, folderModel, folderPath);
                bool isFolderLoaded = _imagesManager.GetIsAnyRootPathOpenedImages(folderPath);

                var fixed_folder = false;
                if (!isAnyRefFolderInHierarchy && !isFolderLoaded)
                {
                    if (locateFolderDialog.ConfirmLocateFolder())
                    {
                        fixed_folder = _nodeManager.TryUpdateFolderPath(folderModel, folderPath);
                    }
                    else
                    {
                        return;
                    }
                }

                if (!fixed_folder)
                {
                    // Only the hierarchy check chooses the message, so a path with loaded images
                    // and a TryUpdateFolderPath that returned false both get the already-loaded
                    // text.
                    var locateFolderMessage = isAnyRefFolderInHierarchy
                        ? LocateFolderMessageEnum.FolderInHierarchyAlreadyExists
                        : LocateFolderMessageEnum.FolderInHierarchyIsLoadedAlready;

                    var locateFolderFailedDialog = new CantLocateFolderDialog();
                    locateFolderFailedDialog.Show(locateFolderMessage);
                }
            }
        }

        public void AddNewFolderWithDialog(FolderNodeModel parent)
        {
            if (ShowBrowseFolderDialog(out string selectedPath) == DialogResult.OK)
            {
                AddNewRefFolder(selectedPath, parent);
            }
        }

        public void AddNewRefFolder(string path, FolderNodeModel parent)
        {
            var parameters = new AddFolderParameters(path, parent, true, true, false, true);
            // DontAwait starts the run without waiting, so this returns before the folders exist;
            // failures inside AddNewFolderBase's try block are logged there.
            AddNewFolderWithProgress(new[] { parameters }, true).DontAwait();
        }

        /// <summary>
        /// Adds new images to under <see cref="folderModel"/>
        /// If <see cref="organizeType"/> is differ than <see cref="NoOrganization"/>
        /// imports folder and it's subfolders if <see cref="includeSubfolders"/> is true
        /// </summary>
        public async Task AddNewFolderAsync(string sourcePath,
                                            FolderNodeModel folderModel,
                                            ImportImageActionType importType,
                                            OrganizeFoldersType organizeType,
                                            bool includeSubfolders)
        {
            Analytics.SendAsync(AnalyticsEventsEnum.OpenImportFolder, null, "").DontAwait();
            // The factory builds an organizer from the three options, and the command made from
            // it, sourcePath and folderModel does the import.
            var organizer = _importOrganizersFactory.GetImagesOrganizer(organizeType, importType, includeSubfolders);
            // Marked as running, as AddNewFolderBase does, so all its destination folders are one import.
            _eventAggregator.GetEvent<StartImportFolder>().Publish();
            try
            {
                using (var addFolderCommand = _fileSystemManager.CreateOrganizeImagesCommand(organizer, sourcePath, folderModel))
                {
                    await addFolderCommand.ExecuteAsync();
                }
                _imagesManager.UpdateImagesInGallery(true);
            }
            finally
            {
                // This sits in finally so the running mark is cleared even when the command or the
                // gallery refresh throws; that exception still reaches the caller.
                _eventAggregator.GetEvent<FinishImportFolder>().Publish();
            }
        }

        public Task<FolderNodeModel> AddNewFolderAsync(IEnumerable<AddFolderParameters> parameters, ProgressReporter progressReporter)
        {
            return AddNewFolderAsync(parameters, CancellationToken.None, progressReporter);
        }

        public Task AddSilentNewFolderAsync(string path, FolderNodeModel parent)
        {
            return AddNewFolderAsync(new[] { new AddFolderParameters(path, parent, true, false, false, true) }, CancellationToken.None, null);
        }

        /// <summary>
        /// Adds new ref folder and images to storage.
        /// </summary>
        protected virtual async Task<FolderNodeModel> AddNewFolderAsync(IEnumerable<AddFolderParameters> parameters, CancellationToken token, ProgressReporter progressReporter)
        {
            // The method is virtual so a subclass can wrap AddNewFolderBase; both parameter-list
            // overloads and the progress runs come through here.
            return await AddNewFolderBase(parameters, token, progressReporter);
        }

        /// <summary>
        /// When canBeCanceled is false, the ProgressInfo never receives cts, so nothing can cancel
        /// the token passed on.
        /// </summary>
        private async Task AddNewFolderWithProgress(IList<AddFolderParameters> parameters, bool canBeCanceled)
        {
            var cts = new CancellationTokenSource();
            var progressInfo = canBeCanceled
                ? new ProgressInfo(CreatingImageGalleryText, true, cts)
                : new ProgressInfo(CreatingImageGalleryText);
            var progressReporter = new ImportProgressReporter(progressInfo);

            _eventAggregator.GetEvent<ShowProgress>().Publish(progressInfo);
            await AddNewFolderAsync(parameters, cts.Token, progressReporter);
            _eventAggregator.GetEvent<HideProgress>().Publish();
        }
        
        /// <summary>
        /// This is the core of every parameter-based import. Folders are created one parameter at a
        /// time on the thread pool, and each result's image actions, file count and re-parented
        /// folders are gathered. The total count is known only after all folders exist, so it is
        /// set on the reporter before the actions run together.
        /// </summary>
        protected async Task<FolderNodeModel> AddNewFolderBase(IEnumerable<AddFolderParameters> parameters, CancellationToken cancellationToken, ProgressReporter progressReporter)
        {
            _eventAggregator.GetEvent<StartImportFolder>().Publish();

            var addImageActions = new List<Action>();
            FolderNodeModel createdFolder = null;
            var createdFolders = new List<FolderNodeModel>();
            var parentChangedFolders = new List<FolderNodeModel>();
            var totalFilesCount = 0;
            var parentFoldersChangedCount = 0;

            try
            {
                foreach (var param in parameters)
                {
                    // Because of ConfigureAwait(false), the rest of the method, including node
                    // selection and event publishing, may continue on a pool thread rather than
                    // the caller's context.
                    var importResult = await Task.Run(() => _nodeManager.CreateFolder(param, progressReporter, cancellationToken), cancellationToken).ConfigureAwait(false);

                    // The variable is overwritten on each pass, so the method returns the folder
                    // from the last parameter, or null for an empty list.
                    createdFolder = importResult.FolderToSelect;
                    createdFolders.Add(createdFolder);
                    parentChangedFolders.AddRange(importResult.ParentChangedFolders);

                    if (param.SelectOnAdd && createdFolder != null)
                    {
                        _nodeManager.NodeNavigator.SetCurrentNode(createdFolder);
                    }

                    addImageActions.AddRange(importResult.ImportActions);
                    totalFilesCount += importResult.ImagesCount;
                    parentFoldersChangedCount += importResult.ParentChangedFolders?.Count ?? 0;
                }

                progressReporter?.SetTotalCount(totalFilesCount);
                // Parallel.Invoke blocks until the actions end. A cancelled token raises
                // OperationCanceledException, and failures inside actions arrive as an
                // AggregateException that the general handler logs.
                Parallel.Invoke(new ParallelOptions() { CancellationToken = cancellationToken }, addImageActions.ToArray());
                _nodeManager.RaiseNodesChanged();
            }
            catch (OperationCanceledException)
            {
                //restore parents
                foreach (var folder in parentChangedFolders)
                {
                    // Cancellation undoes the run: folders whose parent changed go back under the
                    // root folder, and each created folder is removed from the catalog.
                    folder.ChangeParent(_nodeManager.RootFolder);
                }

                foreach (var folder in createdFolders)
                {
                    _nodeManager.RemoveFolderFromCatalogImmediately(folder);
                }
            }
            catch (Exception e)
            {
                // Other failures are swallowed, so the finish events below are still published and
                // createdFolder is still returned.
                Log.Warning(e);
            }

            // For example, one parameter with 12 images gives 12 here and the gallery refreshes.
            // The counts are not reset on cancellation, so this can also fire after one.
            if ((totalFilesCount > 0) || (parentFoldersChangedCount > 0))
            {
                _imagesManager.UpdateImagesInGallery(true);
            }

            _eventAggregator.GetEvent<FinishImportFolder>().Publish();
            _eventAggregator.GetEvent<HideOnboarding>().Publish();

            return createdFolder;
        }

        /// <summary>
        /// Example: disk subfolders A, B and C under parent.Path, with only A among subfolders,
        /// give parameters for B and C, imported in a non-cancelable run. Except compares full
        /// paths as ordinal strings, so a case difference counts as a new folder. A parent with no
        /// path is skipped.
        /// </summary>
        private void OnCreateAllNonAddedFolders(FolderNodeModel parent, IEnumerable<FolderNodeModel> subfolders)
        {
            if (!string.IsNullOrEmpty(parent.Path))
            {
                var parameters = DirectoryOperationsHelper.GetSubdirectories(parent.Path).ToList()
                    .Except(subfolders.Select(x => x.FolderPathModel.FullPath))
                    .Select(path => new AddFolderParameters(path, parent, true, false, false, true))
                    .ToList();

                if (parameters.Any())
                {
                    AddNewFolderWithProgress(parameters, false).DontAwait();
                }
            }
        }

        /// <summary>
        /// folderPath is filled from SelectedPath whatever the result, so callers check the result
        /// first; the dialog is disposed before returning.
        /// </summary>
        private DialogResult ShowBrowseFolderDialog(out string folderPath)
        {
            DialogResult result;
            using (var folderBrowserDialog = new FolderBrowserDialog())
            {
                result = folderBrowserDialog.ShowDialog();
                folderPath = folderBrowserDialog.SelectedPath;
            }
            return result;
        }
        #endregion
    }
}
