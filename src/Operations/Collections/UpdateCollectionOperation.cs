/*
 * Database operation that hands the stored collection wrapper to DBContext.UpdateCollection and
 * reports true once that call returns.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Collections
{
    public class UpdateCollectionOperation : DBOperation<bool>
    {
        readonly DBFilterWrapper _dbCollection;

        public UpdateCollectionOperation(DBFilterWrapper dbCollection)
        {
            _dbCollection = dbCollection;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.UpdateCollection(_dbCollection);
            return true;
        }
    }
}
