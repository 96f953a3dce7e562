/*
 * Carries one reference folder update: the folder node plus the paths added to it and removed from
 * it, as taken by IRefFolderUpdater.UpdateRootRefFolderContent.
 */
namespace Sydalin.DAM.Core.DataModels
{
    using System.Collections.Generic;

    using Sydalin.DAM.Core.Models.Nodes;

    public class RefFolderUpdateParameters
    {
        public FolderNodeModel RefFolder { get; set; }

        public IReadOnlyCollection<string> AddedPaths { get; set; }

        public IReadOnlyCollection<string> RemovedPaths { get; set; }

        /// <summary>
        /// Keeps the given references as they are, with no null checks or copies.
        /// </summary>
        public RefFolderUpdateParameters(
            FolderNodeModel refFolder,
            IReadOnlyCollection<string> addedPaths,
            IReadOnlyCollection<string> removedPaths)
        {
            RefFolder = refFolder;
            AddedPaths = addedPaths;
            RemovedPaths = removedPaths;
        }
    }
}
