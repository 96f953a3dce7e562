/*
 * Organizes the contents of a source path into a destination folder node.
 */
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers
{
    public interface IFolderStructureOrganizer
    {
        void Organize(string sourcePath, FolderNodeModel destinationFolder);
    }
}
