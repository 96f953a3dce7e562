using System;

namespace Sydalin.DAM.Core.Models.FilesWatcher.FileEvents
{
	/// <summary>
	/// Defines an event raised when a file has been created.
	/// </summary>
	public class FileCreatedEvent : IFileEvent
	{
		/// <summary>
		/// Handlers are bound when the event is created, not when it is raised.
		/// </summary>
		public event Action<string> FileCreated;

		public string FilePath { get; }

		public FileCreatedEvent(string filePath, Action<string> fileCreated)
		{
			this.FilePath = filePath;
			this.FileCreated += fileCreated;
		}

		public void RaiseEvent()
		{
			// Does nothing if there were no subscribers when the event was created.
			FileCreated?.Invoke(FilePath);
		}
	}
}
