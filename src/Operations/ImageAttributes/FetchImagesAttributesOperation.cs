/*
 * Batch form of FetchImageAttributesOperation: the whole list goes to the DBContext in one call,
 * and Execute returns true whenever that call does not throw.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.ImageAttributes
{
    internal class FetchImagesAttributesOperation : DBOperation<bool>
    {
        internal List<IDBImageWrapper> DbImages { get; }

        public FetchImagesAttributesOperation(List<IDBImageWrapper> dbImages)
        {
            DbImages = dbImages;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.FetchImagesAttributes(DbImages);
            return true;
        }
    }
}
