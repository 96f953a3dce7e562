/*
 * Returns the DBContext's answer to whether the secondary database is empty.
 */
namespace Sydalin.DAM.Core.Operations
{
    internal class IsSecondaryDBEmptyOperation : DBOperation<bool>
    {
        public override bool Execute(DBContext operationManager)
        {
            return operationManager.GetIsSecondaryDBEmpty();
        }
    }
}
