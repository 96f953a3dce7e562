using System;

namespace Sydalin.DAM.Core.Models.FilesWatcher.FileEvents
{
	/// <summary>
	/// Defines an event raised when a file has been renamed.
	/// </summary>
	public class FileRenamedEvent : IFileEvent
	{
		/// <summary>
		/// Both full paths are kept so handlers can match the old path to existing records.
		/// </summary>
		public string FilePathOld { get; }

		public string FilePathNew { get; }

		public event Action<string, string> FileRenamed;

		public FileRenamedEvent(string filePathOld, string filePathNew, Action<string, string> fileRenamed)
		{
			this.FilePathOld = filePathOld;
			this.FilePathNew = filePathNew;
			this.FileRenamed += fileRenamed;
		}

		public void RaiseEvent()
		{
			// Raised with the old path first and the new path second, the same order as the
			// watcher callback.
			FileRenamed?.Invoke(FilePathOld, FilePathNew);
		}
	}
}
