/*
 * Runs an image select query through the DBContext's recently-added lookup and returns the image
 * list it produces.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.SmartFilters
{
    internal class GetRecentlyAddedImagesOperation : DBOperation<List<IDBImageWrapper>>
    {
        internal DBImageSelectWrapper Query { get; }

        public GetRecentlyAddedImagesOperation(DBImageSelectWrapper query)
        {
            Query = query;
        }

        public override List<IDBImageWrapper> Execute(DBContext operationManager)
        {
            // The query goes to the context exactly as it was given to the constructor.
            return operationManager.GetRecentlyAddedImages(Query);
        }
    }
}
