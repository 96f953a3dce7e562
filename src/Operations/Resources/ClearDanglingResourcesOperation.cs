/*
 * Runs the DBContext's ClearDanglingResources and returns true whenever that call does not throw.
 */
namespace Sydalin.DAM.Core.Operations.Resources
{
    internal class ClearDanglingResourcesOperation : DBOperation<bool>
    {
        public override bool Execute(DBContext operationManager)
        {
            operationManager.ClearDanglingResources();
            return true;
        }
    }
}
