using System;

namespace Sydalin.DAM.Core.Models.FilesWatcher.FileEvents
{
	/// <summary>
	/// Defines an event raised when a file has been deleted.
	/// </summary>
	public class FileDeletedEvent : IFileEvent
	{
		/// <summary>
		/// The file is already gone when this is raised, so handlers get only the path.
		/// </summary>
		public string FilePath { get; }

		public event Action<string> FileDeleted;

		public FileDeletedEvent(string filePath, Action<string> fileDeleted)
		{
			this.FilePath = filePath;
			this.FileDeleted += fileDeleted;
		}

		public void RaiseEvent()
		{
			// Does nothing if there were no subscribers when the event was created.
			FileDeleted?.Invoke(FilePath);
		}
	}
}
