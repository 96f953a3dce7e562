/*
 * Runs the DBContext's ClearDanglingPaths with no arguments and reports a constant true.
 */
namespace Sydalin.DAM.Core.Operations.Paths
{
    internal class ClearDanglingPathsOperation : DBOperation<bool>
    {
        public override bool Execute(DBContext operationManager)
        {
            operationManager.ClearDanglingPaths();
            return true;
        }
    }
}
