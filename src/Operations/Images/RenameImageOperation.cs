/*
 * Renames an image record to NewFileName through the DBContext. Unlike the operations that return
 * a constant true, it passes on the bool that RenameImage returns.
 */
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Operations.Images
{
    internal class RenameImageOperation : DBOperation<bool>
    {
        internal IDAMImageModel ImageModel { get; }

        internal string NewFileName { get; }

        public RenameImageOperation(IDAMImageModel imageModel, string newFileName)
        {
            ImageModel = imageModel;
            NewFileName = newFileName;
        }

        public override bool Execute(DBContext operationManager)
        {
            return operationManager.RenameImage(ImageModel.DBImage, NewFileName);
        }
    }
}
