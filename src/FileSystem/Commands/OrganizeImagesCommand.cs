using System.Threading.Tasks;
using Common.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.FileSystem.Commands
{
    /// <summary>
    /// Runs a folder structure organizer from a source path into a catalog folder off the calling
    /// thread. The source and the destination are locked, because the organizer adds the files to
    /// the catalog itself.
    /// </summary>
    public class OrganizeImagesCommand : FileSystemCommand
    {
        private readonly string _sourcePath;
        private readonly FolderNodeModel _destinationFolder;
        private readonly IFolderStructureOrganizer _organizer;

        public OrganizeImagesCommand(IIgnorePathsProvider ignorePathsProvider, ITaskManager taskManager,
            string sourcePath, FolderNodeModel destinationFolder, IFolderStructureOrganizer organizer)
            : base(ignorePathsProvider, taskManager)
        {
            _sourcePath = sourcePath;
            _destinationFolder = destinationFolder;
            _organizer = organizer;
        }

        public Task ExecuteAsync()
        {
            LockPaths(new[] { _sourcePath, _destinationFolder.Path });
            return Task.Run(() => _organizer.Organize(_sourcePath, _destinationFolder));
        }
    }
}
