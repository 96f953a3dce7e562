/*
 * Lists the resource wrappers for one image state wrapper and returns the DBContext's list
 * unchanged. GetResourcesByHistoryStateIDOperation takes a numeric id instead of the wrapper.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Resources
{
    internal class GetResourcesByHistoryStateOperation : DBOperation<List<DBResourceWrapper>>
    {
        internal IDBImageStateWrapper State { get; }

        public GetResourcesByHistoryStateOperation(IDBImageStateWrapper state)
        {
            State = state;
        }

        public override List<DBResourceWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetResourcesByHistoryState(State);
        }
    }
}
