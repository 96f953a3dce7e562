/*
 * Parameterless database operation that returns DBContext's root collection.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Collections
{
    internal class GetRootCollectionOperation : DBOperation<DBFilterWrapper>
    {
        public override DBFilterWrapper Execute(DBContext operationManager)
        {
            return operationManager.GetRootCollection();
        }
    }
}
