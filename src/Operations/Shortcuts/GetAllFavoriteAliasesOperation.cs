/*
 * Returns the favorite aliases that the DBContext reports. It holds no input, and the collection
 * is handed back exactly as the context gives it.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Shortcuts
{
    internal class GetAllFavoriteAliasesOperation : DBOperation<ICollection<DBFavoriteAliasWrapper>>
    {
        public override ICollection<DBFavoriteAliasWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetAllFavoriteAliases();
        }
    }
}
