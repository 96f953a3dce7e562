/*
 * Queries the DBContext for information on the current import and returns that wrapper unchanged.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations
{
    internal class GetCurrentImportInfo : DBOperation<DBImportInformationWrapper>
    {
        public override DBImportInformationWrapper Execute(DBContext operationManager)
        {
            return operationManager.GetCurrentImportInfo();
        }
    }
}
