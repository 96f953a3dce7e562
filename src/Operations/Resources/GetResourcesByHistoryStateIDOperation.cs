/*
 * Lists the resources of a history state given only its numeric id. It is the id-based form of
 * GetResourcesByHistoryStateOperation, which takes the state wrapper instead.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Resources
{
    internal class GetResourcesByHistoryStateIDOperation : DBOperation<List<DBResourceWrapper>>
    {
        internal long StateId { get; }

        public GetResourcesByHistoryStateIDOperation(long stateId)
        {
            StateId = stateId;
        }

        public override List<DBResourceWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetResourcesByHistoryStateID(StateId);
        }
    }
}
