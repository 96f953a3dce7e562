/*
 * Wraps a single DBContext call that adds a favorite alias to a base entity. The entity and alias
 * are held from construction until Execute runs.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Shortcuts
{
    internal class AddFavoriteAliasOperation : DBOperation<bool>
    {
        internal DBBaseEntity DbBaseEntity { get; }

        internal DBFavoriteAliasWrapper FavoriteAlias { get; }

        public AddFavoriteAliasOperation(DBBaseEntity dbBaseEntity, DBFavoriteAliasWrapper favoriteAlias)
        {
            DbBaseEntity = dbBaseEntity;
            FavoriteAlias = favoriteAlias;
        }

        public override bool Execute(DBContext operationManager)
        {
            // Execute returns true once this call returns. It has no catch, so a failure
            // propagates as an exception instead of producing false.
            operationManager.AddFavoriteAlias(DbBaseEntity, FavoriteAlias);
            return true;
        }
    }
}
