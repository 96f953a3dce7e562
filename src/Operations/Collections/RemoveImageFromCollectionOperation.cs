/*
 * Removes a stored image from a collection, given as a filter record, through the shared DBContext
 * when the DBManager queue runs it.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Collections
{
    internal class RemoveImageFromCollectionOperation : DBOperation<bool>
    {
        internal IDBImageWrapper DbImage { get; }

        internal DBFilterWrapper Collection { get; }

        public RemoveImageFromCollectionOperation(IDBImageWrapper dbImage, DBFilterWrapper collection)
        {
            DbImage = dbImage;
            Collection = collection;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.RemoveImageFromCollection(DbImage, Collection);
            // Always true once the call returns; nothing is caught here.
            return true;
        }
    }
}
