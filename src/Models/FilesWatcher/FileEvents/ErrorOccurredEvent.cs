using System;

namespace Sydalin.DAM.Core.Models.FilesWatcher.FileEvents
{
	/// <summary>
	/// Defines an event raised when the watcher has reported an error.
	/// </summary>
	public class ErrorOccurredEvent : IFileEvent
	{
		/// <summary>
		/// Each event object captures the handler list at creation time, so a subscriber added
		/// after enqueueing is not called for this event.
		/// </summary>
		public string ErrorInfo { get; }

		public event Action<string> ErrorOccurred;

		public ErrorOccurredEvent(string errorInfo, Action<string> errorOccurred)
		{
			this.ErrorInfo = errorInfo;
			this.ErrorOccurred += errorOccurred;
		}

		public void RaiseEvent()
		{
			// No-op when no handler was attached.
			ErrorOccurred?.Invoke(ErrorInfo);
		}
	}
}
