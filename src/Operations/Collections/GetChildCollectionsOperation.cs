/*
 * Runs DBContext.GetChildCollections for the stored parent collection as a database operation.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Collections
{
    internal class GetChildCollectionsOperation : DBOperation<bool>
    {
        internal DBFilterWrapper Parent { get; set; }

        public GetChildCollectionsOperation(DBFilterWrapper parent)
        {
            Parent = parent;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.GetChildCollections(Parent);
            // False is never returned; a failure can only surface as an exception from DBContext.
            return true;
        }
    }
}
