/*
 * Removes a list of image records in one DBContext call. Execute returns a constant true, so any
 * failure reaches the caller only as an exception.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Images
{
    internal class RemoveImagesOperation : DBOperation<bool>
    {
        internal List<IDBImageWrapper> DbImages { get; }

        public RemoveImagesOperation(List<IDBImageWrapper> dbImages)
        {
            DbImages = dbImages;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.RemoveImages(DbImages);
            return true;
        }
    }
}
