using System.Collections.Generic;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.EventArgs
{
    /// <summary>
    /// One folder's batch of new image paths, handed over when the paths cache overflows.
    /// </summary>
    public class ImagesCacheArgs
    {
        public FolderNodeModel Folder { get; }

        public HashSet<string> ImagePaths { get; }

        public ImagesCacheArgs(FolderNodeModel folder, HashSet<string> imagePaths)
        {
            Folder = folder;
            ImagePaths = imagePaths;
        }
    }
}
