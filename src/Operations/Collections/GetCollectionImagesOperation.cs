/*
 * Database operation that returns the list DBContext.GetCollectionImages produces for the stored
 * parent collection, with no filtering or copying here.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Collections
{
    internal class GetCollectionImagesOperation : DBOperation<List<IDBImageWrapper>>
    {
        internal DBFilterWrapper Parent { get; set; }

        public GetCollectionImagesOperation(DBFilterWrapper parent)
        {
            Parent = parent;
        }

        public override List<IDBImageWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetCollectionImages(Parent);
        }
    }
}
