using System;

namespace Sydalin.DAM.Core.Models.FilesWatcher.FileEvents
{
	/// <summary>
	/// Defines an event raised when a file has been changed.
	/// </summary>
	public class FileChangedEvent : IFileEvent
	{
		/// <summary>
		/// Holds the path and the handlers until the queue raises the event.
		/// </summary>
		public string FilePath { get; }

		public event Action<string> FileChanged;

		public FileChangedEvent(string filePath, Action<string> fileChanged)
		{
			this.FilePath = filePath;
			this.FileChanged += fileChanged;
		}

		public void RaiseEvent()
		{
			// Does nothing if the watcher had no subscribers when the event was created.
			FileChanged?.Invoke(FilePath);
		}
	}
}
