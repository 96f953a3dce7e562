/*
 * Contract for a file watcher event object that is raised by calling RaiseEvent.
 */
namespace Sydalin.DAM.Core.Models.FilesWatcher.FileEvents
{
    public interface IFileEvent
    {
        void RaiseEvent();
    }
}
