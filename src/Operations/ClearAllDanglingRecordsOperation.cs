namespace Sydalin.DAM.Core.Operations
{
    /// <summary>
    /// Clears dangling history states first, then the resources and paths they may have left
    /// unbound.
    /// </summary>
    internal class ClearAllDanglingRecordsOperation : DBOperation<bool>
    {
        public override bool Execute(DBContext operationManager)
        {
            operationManager.ClearDanglingHistoryStates();
            operationManager.ClearDanglingResources();
            operationManager.ClearDanglingPaths();
            return true;
        }
    }
}
