/*
 * Reacts to a device's file-transfer events to bring received files into the catalog. Init wires
 * six device events to handlers. A session starts with FilesReceiveStart, which resets the lock
 * list and starts a background task that asks the folder importer to add folders for the target
 * directory and its grandparent. Each FileReceiveStart locks that file path through the
 * ignore-paths provider, and each FileReceived imports the file after the folder task has
 * finished. Completion, abort and disconnection all unlock every path recorded in the session; the
 * folder task and the lock list are replaced at each session start.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Models;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;

namespace Sydalin.DAM.Core.Models.Import.ImportActions
{
    public class ImporterFromDevice
    {
        private readonly IIgnorePathsProvider _fileSystemManager;
        private readonly IFolderImporter _folderImporter;
        private readonly DAMStorage _storage;
        private readonly ImportManager _importManager;
        private readonly IDeviceModel _deviceModel;


        /// <summary>
        /// Every path locked since the current session started; UnlockPathsForFolderWatcher hands
        /// this whole list to UnlockPaths.
        /// </summary>
        private List<string> _lockedPaths;
        /// <summary>
        /// Set but never read.
        /// </summary>
        private bool _isImportDirectoryAdded;
        /// <summary>
        /// Folder setup of the current receive session.
        /// </summary>
        private Task _importFoldersTask = Task.CompletedTask;

        /// <summary>
        /// storage, ignorePathsProvider and importManager go through OrThrowIfNull, while
        /// folderImporter and deviceModel are stored as given. Init dereferences deviceModel right
        /// away, so a null device model fails during construction.
        /// </summary>
        internal ImporterFromDevice(DAMStorage storage, IIgnorePathsProvider ignorePathsProvider, ImportManager importManager, IFolderImporter folderImporter, IDeviceModel deviceModel)
        {
            _fileSystemManager = ignorePathsProvider.OrThrowIfNull(nameof(ignorePathsProvider));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _importManager = importManager.OrThrowIfNull(nameof(importManager));

            _lockedPaths = new List<string>();
            _folderImporter = folderImporter;

            _deviceModel = deviceModel;
            Init();
        }

        #region Private Methods

        private void OnFileReceived(string fileName)
        {
            // The task goes to DontAwait instead of being awaited, so the device event handler
            // returns before the import completes.
            AddImportImagesToFolderAsync(fileName).DontAwait(null);
        }
        /// <summary>
        /// Finished, aborted and disconnected sessions all end the same way: every path locked in
        /// the session is released.
        /// </summary>
        private void OnAllFilesReceived()
        {
            UnlockPathsForFolderWatcher();
        }
        private void OnFilesReceiveAborted()
        {
            UnlockPathsForFolderWatcher();
        }
        private void OnDisconnected()
        {
            UnlockPathsForFolderWatcher();
        }
        private void OnFilesReceiveStart(string path)
        {
            // A fresh list, so the unlock at the end of this session covers only paths locked
            // after it started.
            _lockedPaths = new List<string>();
            _isImportDirectoryAdded = false;
            // The folder setup runs in the background. AddImportImagesToFolderAsync waits for it
            // to complete before looking up the folder.
            _importFoldersTask = AddImportFolders(path);
            _importFoldersTask.DontAwait();
        }

        private Task AddImportFolders(string path)
        {
            return Task.Run(async () =>
            {
                // Two GetParent calls step up twice. For path D:\Imports\Cam\Session the parent is
                // D:\Imports\Cam, so parentName becomes D:\Imports.
                string parentName = Directory.GetParent(Directory.GetParent(path).FullName).FullName;
                // Trailing separators are trimmed, so D:\Imports\Cam\Session\ becomes
                // D:\Imports\Cam\Session.
                string newDir = Path.Combine(path).TrimEnd(new char[] { '\\', '/' });
                await _folderImporter.AddSilentNewFolderAsync(parentName, _storage.RootFolder).FreeContext();
                // Only direct children of the root are searched for a folder whose Path equals
                // parentName. If none matches, the session folder is added under the root instead.
                var parentFolder = _storage.RootFolder.Children.OfType<FolderNodeModel>().FirstOrDefault(c => c.Path == parentName);
                await _folderImporter.AddSilentNewFolderAsync(newDir, parentFolder ?? _storage.RootFolder).FreeContext();
                _isImportDirectoryAdded = true;
            });
        }

        private void Init()
        {
            _deviceModel.DeviceDisconnected += OnDisconnected;

            _deviceModel.FilesReceiveStart += OnFilesReceiveStart;

            _deviceModel.FileReceiveStart += OnFileReceiveStart;

            _deviceModel.FileReceived += OnFileReceived;

            _deviceModel.AllFilesReceived += OnAllFilesReceived;

            _deviceModel.FilesReceiveAborted += OnFilesReceiveAborted;
        }

        private async Task AddImportImagesToFolderAsync(string filePath)
        {
            // Null or empty names are ignored.
            if (!string.IsNullOrEmpty(filePath))
            {
                // WhenAny over a single task completes when that task does but does not rethrow
                // its exception, so a failed folder setup still lets the lookup below run.
                await Task.WhenAny(_importFoldersTask).FreeContext();
                var folderPath = Path.GetDirectoryName(filePath);
                // A null result means no folder model exists for the file's directory, and the
                // file is skipped.
                var folder = SearchModelHelper.GetExistingRefFolder(_storage.RootFolder, folderPath);
                if (folder != null)
                {
	                await _importManager.AddImagesToFolderAsync(folder, new FileInfo(filePath)).FreeContext();
                }
            }
        }

        private void OnFileReceiveStart(string filePath)
        {
            LockPathsForFolderWatcher(filePath);
        }

        private void UnlockPathsForFolderWatcher()
        {
            _fileSystemManager.UnlockPaths(_lockedPaths);
        }

        private void LockPathsForFolderWatcher(string filePath)
        {
            // The same one-item list is recorded for the later unlock and passed to LockPaths.
            var pathsForLock = new List<string> { filePath };

            _lockedPaths.AddRange(pathsForLock);

            _fileSystemManager.LockPaths(pathsForLock);
        }

        #endregion
    }
}
