/*
 * Saves one favorite alias through the DBContext when executed. The result is true whenever
 * UpdateFavoriteAlias returns without throwing.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Shortcuts
{
    internal class UpdateFavoriteAliasOperation : DBOperation<bool>
    {
        internal DBFavoriteAliasWrapper FavoriteAlias { get; }

        public UpdateFavoriteAliasOperation(DBFavoriteAliasWrapper favoriteAlias)
        {
            FavoriteAlias = favoriteAlias;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.UpdateFavoriteAlias(FavoriteAlias);
            return true;
        }
    }
}
