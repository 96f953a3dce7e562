/*
 * Gathers the results of a folder import: deferred actions, folders whose parent changed, a folder
 * to select and an image count. Both lists start empty and have no locking.
 */
using System;
using System.Collections.Generic;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.DataModels
{
    public class FolderImportProgressDTO
    {
        public List<Action> ImportActions { get; } = new List<Action>();
        public List<FolderNodeModel> ParentChangedFolders { get; } = new List<FolderNodeModel>();

        public FolderNodeModel FolderToSelect { get; set; }

        public int ImagesCount { get; set; }
    }
}
