/*
 * Binds an image state to the resources of the base state with id BaseStateId, instead of to a
 * path list as in BindStateWithResourcesOperation. It passes on the DBContext's bool.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Resources
{
    internal class BindStateWithResourcesFromBaseStateIDOperation : DBOperation<bool>
    {
        internal IDBImageStateWrapper State { get; }

        internal long BaseStateId { get; }

        public BindStateWithResourcesFromBaseStateIDOperation(IDBImageStateWrapper state, long baseStateId)
        {
            State = state;
            BaseStateId = baseStateId;
        }

        public override bool Execute(DBContext operationManager)
        {
            return operationManager.BindStateWithResourcesFromBaseStateID(State, BaseStateId);
        }
    }
}
