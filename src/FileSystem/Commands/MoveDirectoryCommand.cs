/*
 * Moves a directory, directly or on a pool thread. A missing source, or a destination already
 * taken by a folder or file, leaves everything untouched and returns an empty string. Otherwise
 * both paths are locked through the base class, and a blocking progress notice is optionally
 * shown. The directory is moved within one volume, or copied and then deleted across volumes. Any
 * exception is logged and turned into an empty result, and the finally block hides the progress
 * notice. The paths stay locked until the command is disposed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.FileSystem.Commands
{
    /// <summary>
    /// Moves (or renames) a directory. Execute returns the new path, or an empty string when
    /// nothing was moved.
    /// </summary>
    public class MoveDirectoryCommand : FileSystemCommand
    {
        private readonly string _sourcePath;
        private readonly string _destinationPath;
        private readonly bool _showProgress;

        public MoveDirectoryCommand(IIgnorePathsProvider ignorePathsProvider, ITaskManager taskManager,
            string sourcePath, string destinationPath, bool showProgress)
            : base(ignorePathsProvider, taskManager)
        {
            _sourcePath = sourcePath;
            _destinationPath = destinationPath;
            _showProgress = showProgress;
        }

        public Task<string> ExecuteAsync()
        {
            // Execute runs on a pool thread, so the caller's thread stays free while a large tree
            // is copied.
            return Task.Run(() => Execute());
        }

        public string Execute()
        {
            // A missing source or an existing destination moves nothing.
            if (!Directory.Exists(_sourcePath) || Directory.Exists(_destinationPath) || File.Exists(_destinationPath))
            {
                return string.Empty;
            }

            // The paths are locked before the move starts, so watcher events raised during it are
            // skipped.
            LockPaths(new[] { _sourcePath, _destinationPath });
            var eventAggregator = EventContainer.EventInstance.EventAggregator;
            if (_showProgress)
            {
                eventAggregator.GetEvent<ShowProgress>().Publish(new BlockingProgressInfo("Moving folder...".Translate()));
            }

            try
            {
                // Directory.Move cannot cross volumes, so there the tree is copied and the source
                // deleted.
                if (string.Equals(Path.GetPathRoot(_sourcePath), Path.GetPathRoot(_destinationPath), StringComparison.OrdinalIgnoreCase))
                {
                    Directory.Move(_sourcePath, _destinationPath);
                }
                else
                {
                    CopyDirectory(new DirectoryInfo(_sourcePath), _destinationPath);
                    Directory.Delete(_sourcePath, true);
                }

                return _destinationPath;
            }
            catch (Exception e)
            {
                Log.Warning(e);
                return string.Empty;
            }
            finally
            {
                if (_showProgress)
                {
                    eventAggregator.GetEvent<HideProgress>().Publish();
                }
            }
        }

        /// <summary>
        /// Recurses depth-first. Each level creates its destination folder first, then copies its
        /// own files, then descends into its subfolders.
        /// </summary>
        private static void CopyDirectory(DirectoryInfo source, string destinationPath)
        {
            Directory.CreateDirectory(destinationPath);
            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(destinationPath, file.Name));
            }

            foreach (var directory in source.GetDirectories())
            {
                CopyDirectory(directory, Path.Combine(destinationPath, directory.Name));
            }
        }
    }
}
