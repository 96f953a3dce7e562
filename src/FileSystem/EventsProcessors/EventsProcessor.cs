using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.FileSystem.EventsProcessors
{
    /// <summary>
    /// Applies file watcher events to the catalog models. Paths are full paths. Only the file
    /// processor handles the events of images outside any catalog folder (orphans).
    /// </summary>
    public abstract class EventsProcessor
    {
        public abstract void Rename(FolderNodeModel rootFolder, string oldPath, string newPath);

        public virtual void RenameOrphan(IDAMImageModel imageModel, string oldPath, string newPath)
        {
        }

        public virtual void DeleteOrphan(IDAMImageModel imageModel, string path)
        {
        }
    }
}
