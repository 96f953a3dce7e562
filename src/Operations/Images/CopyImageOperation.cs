/*
 * Registers a copied image under a destination folder: Execute pairs the source image's record
 * with the destination folder's path wrapper and folder record.
 */
using System.IO;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Operations.Images
{
    /// <summary>
    /// Adds the record of an image file already copied to DestFilePath inside DestinationFolder.
    /// </summary>
    internal class CopyImageOperation : DBOperation<IDBImageWrapper>
    {
        internal IDAMImageModel Image { get; }

        internal string DestFilePath { get; }

        internal FolderNodeModel DestinationFolder { get; }

        public CopyImageOperation(IDAMImageModel image, string destFilePath, FolderNodeModel destinationFolder)
        {
            Image = image;
            DestFilePath = destFilePath;
            DestinationFolder = destinationFolder;
        }

        public override IDBImageWrapper Execute(DBContext operationManager)
        {
            // Only the file name of DestFilePath is sent, so D:\Photos\a.jpg yields a.jpg. Its
            // directory part is ignored, and the location comes from DestinationFolder's path
            // model.
            return operationManager.CopyImage(Image.DBImage, DestinationFolder.FolderPathModel.DBPath, Path.GetFileName(DestFilePath), DestinationFolder.DBFolder);
        }
    }
}
