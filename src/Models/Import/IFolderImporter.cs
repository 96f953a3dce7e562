/*
 * Adds folders under folder nodes in several ways: through a dialog, as a reference folder from a
 * path, from a source path with an import action type, an organize type and a subfolder flag, or
 * as a batch of parameters with progress reporting. It can also locate a folder through a dialog.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.DataModels.Abstract;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Infrastructure.Enums.Import;

namespace Sydalin.DAM.Core.Models.Import
{
    public interface IFolderImporter
    {
        void LocateFolderWithDialog(FolderNodeModel folderModel);
        void AddNewFolderWithDialog(FolderNodeModel parent);
        void AddNewRefFolder(string path, FolderNodeModel parents);
        Task AddNewFolderAsync(string sourcePath, FolderNodeModel folderModel, ImportImageActionType importType, OrganizeFoldersType organizeType, bool includeSubfolders);
        /// <summary>
        /// The batch form reports through the given ProgressReporter and returns a FolderNodeModel.
        /// </summary>
        Task<FolderNodeModel> AddNewFolderAsync(IEnumerable<AddFolderParameters> parameters, ProgressReporter progressReporter);
        /// <summary>
        /// Adds one folder with its subfolders under the parent, with no dialog and no progress.
        /// </summary>
        Task AddSilentNewFolderAsync(string path, FolderNodeModel parent);
    }
}
