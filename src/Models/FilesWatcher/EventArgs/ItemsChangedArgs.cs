/*
 * Holds a root folder model together with two read-only path collections, one for created paths
 * and one for deleted paths. The constructor stores the given references as they are, with no null
 * checks.
 */
using System.Collections.Generic;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Models.FilesWatcher.EventArgs
{
    internal class ItemsChangedArgs
    {
        public FolderNodeModel RootFolder { get; }

        public IReadOnlyCollection<string> CreatedPaths { get; }

        public IReadOnlyCollection<string> DeletedPaths { get; }

        public ItemsChangedArgs(FolderNodeModel rootFolder, IReadOnlyCollection<string> createdPaths, IReadOnlyCollection<string> deletedPaths)
        {
            RootFolder = rootFolder;
            CreatedPaths = createdPaths;
            DeletedPaths = deletedPaths;
        }
    }
}
