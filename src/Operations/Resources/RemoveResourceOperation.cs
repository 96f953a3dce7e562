/*
 * Removes one resource record given its wrapper, such as one returned by the lookup operations,
 * and reports a constant true.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Resources
{
    internal class RemoveResourceOperation : DBOperation<bool>
    {
        internal DBResourceWrapper Resource { get; }

        public RemoveResourceOperation(DBResourceWrapper resource)
        {
            Resource = resource;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.RemoveResource(Resource);
            return true;
        }
    }
}
