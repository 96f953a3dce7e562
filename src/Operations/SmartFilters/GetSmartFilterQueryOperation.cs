/*
 * Fetches the image select query that belongs to a smart filter from the DBContext. Its
 * DBImageSelectWrapper result is the same type that GetRecentlyAddedImagesOperation takes as its
 * query.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.SmartFilters
{
    internal class GetSmartFilterQueryOperation : DBOperation<DBImageSelectWrapper>
    {
        internal DBSmartFilterWrapper SmartFilter { get; }

        public GetSmartFilterQueryOperation(DBSmartFilterWrapper smartFilter)
        {
            SmartFilter = smartFilter;
        }

        public override DBImageSelectWrapper Execute(DBContext operationManager)
        {
            return operationManager.GetSmartFilterQuery(SmartFilter);
        }
    }
}
