/*
 * Moves a set of image records to another folder path in the catalog and reports a constant true.
 */
using System.Collections.Generic;
using System.Linq;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Operations.Paths
{
    internal class ChangeImagesPathOperation : DBOperation<bool>
    {
        internal IReadOnlyCollection<IDAMImageModel> Images { get; }

        internal FolderPathModel DestinationFolderPath { get; }

        public ChangeImagesPathOperation(IReadOnlyCollection<IDAMImageModel> images, FolderPathModel destinationFolderPath)
        {
            Images = images;
            DestinationFolderPath = destinationFolderPath;
        }

        public override bool Execute(DBContext operationManager)
        {
            // Each model is reduced to its DBImage, and ToList materializes that projection into a
            // List before the call. An empty collection yields an empty list.
            operationManager.ChangeImagesFolder(Images.Select(x => x.DBImage).ToList(), DestinationFolderPath.DBPath);
            return true;
        }
    }
}
