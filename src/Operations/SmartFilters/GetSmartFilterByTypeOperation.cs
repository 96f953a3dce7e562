/*
 * Looks up the smart filter for one DefaultSmartFiltersEnum value through the DBContext. The value
 * is fixed at construction, and the wrapper found is returned directly.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.SmartFilters
{
    internal class GetSmartFilterByTypeOperation : DBOperation<DBSmartFilterWrapper>
    {
        internal DefaultSmartFiltersEnum Type { get; }

        public GetSmartFilterByTypeOperation(DefaultSmartFiltersEnum type)
        {
            Type = type;
        }

        public override DBSmartFilterWrapper Execute(DBContext operationManager)
        {
            return operationManager.GetSmartFilter(Type);
        }
    }
}
