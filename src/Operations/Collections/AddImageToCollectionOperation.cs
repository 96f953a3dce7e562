/*
 * Adds a stored image to a collection, given as a filter record, through the shared DBContext when
 * the DBManager queue runs it.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Collections
{
    internal class AddImageToCollectionOperation : DBOperation<bool>
    {
        internal IDBImageWrapper DbImage { get; }

        internal DBFilterWrapper Collection { get; }

        public AddImageToCollectionOperation(IDBImageWrapper dbImage, DBFilterWrapper collection)
        {
            DbImage = dbImage;
            Collection = collection;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.AddImageToCollection(DbImage, Collection);
            // The result is fixed at true; a failure shows only as an exception.
            return true;
        }
    }
}
