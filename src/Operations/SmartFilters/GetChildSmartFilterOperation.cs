/*
 * Asks the DBContext for the smart filters under a given parent filter and returns that list
 * unchanged. The parent is captured at construction and passed on when Execute runs.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.SmartFilters
{
    internal class GetChildSmartFilterOperation : DBOperation<List<DBSmartFilterWrapper>>
    {
        internal DBSmartFilterWrapper ParentSmartFilter { get; }

        public GetChildSmartFilterOperation(DBSmartFilterWrapper parentSmartFilter)
        {
            ParentSmartFilter = parentSmartFilter;
        }

        public override List<DBSmartFilterWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetChildSmartFilters(ParentSmartFilter);
        }
    }
}
