/*
 * Watches a directory tree and turns raw file system notifications into queued file events. A
 * notification whose path the ignore-paths provider allows becomes an event object holding the
 * path and the current subscribers of the matching public event. That object goes to the shared
 * context instead of being raised here, and the context decides when RaiseEvent runs. The action
 * flags choose which notifications are handled; errors are queued in every case.
 */
using System;
using System.IO;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.FilesWatcher.FileEvents;

namespace Sydalin.DAM.Core.Models.FilesWatcher.Watchers
{
	internal class DirectoryWatcher : IDisposable
	{
		public event Action<string> FileCreated;
		public event Action<string> FileChanged;
		public event Action<string> FileDeleted;
		public event Action<string, string> FileRenamed;
		public event Action<string> ErrorOccurred;

		/// <summary>
		/// 64 KB notification buffer; a burst that overflows it arrives through OnError instead of
		/// as file events.
		/// </summary>
		private const int InternalBufferSize = 65536;
		/// <summary>
		/// Bit flags tested in InitWatcher: only handlers for set bits are attached, and the flags
		/// cannot change after construction.
		/// </summary>
		private readonly WatcherActionEnum _watcherActionEnums;
		private readonly FolderWatcherContext _context;
		private readonly IIgnorePathsProvider _ignorePathsProvider;

		private FileSystemWatcher _fileSystemWatcher;
		private string _pathToDirectory;
		private string _filter;


		internal DirectoryWatcher(string pathToDirectory, string filter, WatcherActionEnum watcherActionEnums,
			FolderWatcherContext context, IIgnorePathsProvider ignorePathsProvider)
		{
			_ignorePathsProvider = ignorePathsProvider.OrThrowIfNull(nameof(ignorePathsProvider));
			_pathToDirectory = pathToDirectory;
			_filter = filter;
			_watcherActionEnums = watcherActionEnums;
			_context = context;
			InitWatcher();
		}


		/// <summary>
		/// Relies on InitWatcher having created the watcher; changing Path on a running watcher
		/// restarts it on the new directory.
		/// </summary>
		public void SetPathToDirectory(string pathToDirectory)
		{
			_pathToDirectory = pathToDirectory;
			_fileSystemWatcher.Path = _pathToDirectory;
		}

		public void SetFilter(string filter)
		{
			_filter = filter;
			_fileSystemWatcher.Filter = _filter;
			// Restarted, as a change of Path restarts it, since Mono applies a new filter only then.
			_fileSystemWatcher.EnableRaisingEvents = false;
			_fileSystemWatcher.EnableRaisingEvents = true;
		}

		public void Dispose()
		{
			if (_fileSystemWatcher != null)
			{
				_fileSystemWatcher.EnableRaisingEvents = false;
				_fileSystemWatcher.Dispose();
			}
		}

		private void InitWatcher()
		{
			// Any setup failure, such as Path rejecting a missing directory, is swallowed.
			// EnableRaisingEvents is set last, so a watcher whose setup failed raises nothing.
			try
			{
				_fileSystemWatcher = new FileSystemWatcher();
				_fileSystemWatcher.Path = _pathToDirectory;
				_fileSystemWatcher.InternalBufferSize = InternalBufferSize;
				// Events come from the whole tree under the path, not only its top level.
				_fileSystemWatcher.IncludeSubdirectories = true;
				_fileSystemWatcher.Filter = _filter;
				// LastWrite is what produces Changed notifications, while FileName and
				// DirectoryName cover files and folders being created, deleted or renamed.
				_fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName |
				                                  NotifyFilters.LastWrite;
				if ((_watcherActionEnums & WatcherActionEnum.Change) != 0)
				{
					_fileSystemWatcher.Changed += OnChanged;
				}

				if ((_watcherActionEnums & WatcherActionEnum.Create) != 0)
				{
					_fileSystemWatcher.Created += OnCreate;
				}

				if ((_watcherActionEnums & WatcherActionEnum.Delete) != 0)
				{
					_fileSystemWatcher.Deleted += OnDelete;
				}

				if ((_watcherActionEnums & WatcherActionEnum.Rename) != 0)
				{
					_fileSystemWatcher.Renamed += OnRenamed;
				}

				// Errors are subscribed regardless of the action flags.
				_fileSystemWatcher.Error += OnError;
				_fileSystemWatcher.EnableRaisingEvents = true;
			}
			catch (Exception)
			{
			}
		}

		private void OnCreate(Object source, FileSystemEventArgs e)
		{
			// Paths locked in the ignore-paths provider, such as files an export is writing, are
			// dropped here.
			if (_ignorePathsProvider.IsPathAvailable(e.FullPath))
			{
				Log.Info("OnCreate " + Path.GetFileName(e.FullPath));
				// Passing FileCreated copies the current subscriber list into the event, so
				// handlers added or removed later do not affect events already queued.
				var fileCreatedEvent = new FileCreatedEvent(e.FullPath, FileCreated);
				_context.EnqueueEvent(fileCreatedEvent);
			}
		}

		private void OnChanged(Object source, FileSystemEventArgs e)
		{
			string filePath = e.FullPath;
			if (_ignorePathsProvider.IsPathAvailable(filePath))
			{
				var fileChangedEvent = new FileChangedEvent(filePath, FileChanged);
				_context.EnqueueEvent(fileChangedEvent);
			}
		}

		private void OnDelete(Object source, FileSystemEventArgs e)
		{
			if (_ignorePathsProvider.IsPathAvailable(e.FullPath))
			{
				Log.Info("OnDelete " + Path.GetFileName(e.FullPath));
				var fileDeletedEvent = new FileDeletedEvent(e.FullPath, FileDeleted);
				_context.EnqueueEvent(fileDeletedEvent);
			}
		}

		private void OnRenamed(Object source, RenamedEventArgs e)
		{
			// Dropped if either the old or the new path is locked.
			if (_ignorePathsProvider.IsPathAvailable(e.OldFullPath) && _ignorePathsProvider.IsPathAvailable(e.FullPath))
			{
				Log.Info("OnRenamed to " + Path.GetFileName(e.FullPath));
				var fileRenamedEvent = new FileRenamedEvent(e.OldFullPath, e.FullPath, FileRenamed);
				_context.EnqueueEvent(fileRenamedEvent);
			}
		}

		private void OnError(object sender, ErrorEventArgs e)
		{
			// Only the exception message travels in the event, and errors skip the ignore-paths
			// check.
			var errorOccurredEvent = new ErrorOccurredEvent(e.GetException().Message, ErrorOccurred);
			_context.EnqueueEvent(errorOccurredEvent);
		}
	}
}
