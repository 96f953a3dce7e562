/*
 * Asks the DBContext to remove dangling image states and returns true once that call returns.
 */
namespace Sydalin.DAM.Core.Operations.States
{
    internal class RemoveDanglingImageStatesOperation : DBOperation<bool>
    {
        public override bool Execute(DBContext operationManager)
        {
            operationManager.RemoveDanglingImageStates();
            return true;
        }
    }
}
