/*
 * Removes a favorite alias from a base entity through the DBContext passed to Execute, and returns
 * true once the call returns.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Shortcuts
{
    internal class RemoveFavoriteAliasOperation : DBOperation<bool>
    {
        internal DBFavoriteAliasWrapper FavoriteAlias { get; }

        internal DBBaseEntity DbBaseEntity { get; }

        /// <summary>
        /// The constructor takes the alias first and the entity second, which is the reverse of
        /// AddFavoriteAliasOperation and of the RemoveFavoriteAlias call below.
        /// </summary>
        public RemoveFavoriteAliasOperation(DBFavoriteAliasWrapper favoriteAlias, DBBaseEntity dbBaseEntity)
        {
            FavoriteAlias = favoriteAlias;
            DbBaseEntity = dbBaseEntity;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.RemoveFavoriteAlias(DbBaseEntity, FavoriteAlias);
            return true;
        }
    }
}
