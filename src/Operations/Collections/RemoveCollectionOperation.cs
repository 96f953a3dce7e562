/*
 * Database operation that removes the stored collection through DBContext.RemoveCollection.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Collections
{
    internal class RemoveCollectionOperation : DBOperation<bool>
    {
        internal DBFilterWrapper RemovedCollection
        {
            get;
            set;
        }

        public RemoveCollectionOperation(DBFilterWrapper removedCollection)
        {
            RemovedCollection = removedCollection;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.RemoveCollection(RemovedCollection);
            // Reports true once the call returns; a failed removal can only show up as an
            // exception.
            return true;
        }
    }
}
