/*
 * Adds and removes folder and collection nodes as favorites, each tied to a
 * DBFavoriteAliasWrapper, and reorders those aliases or shows and hides them.
 */
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Interfaces.Managers
{
    public interface IFavoriteShortcutsManager
    {
        void AddToFavorites(FolderNodeModel folder, DBFavoriteAliasWrapper alias);
        void AddToFavorites(CollectionNodeModel album, DBFavoriteAliasWrapper alias);
        void RemoveFromFavorites(FolderNodeModel folder);
        void RemoveFromFavorites(CollectionNodeModel album);
        /// <summary>
        /// Unlike the AddToFavorites overloads, no alias is passed here, only the node.
        /// </summary>
        void TryAddToFavorites(CollectionNodeModel album);
        void TryAddToFavorites(FolderNodeModel folder);

        /// <summary>
        /// Takes a source alias and a destination alias, so order is set relative to another
        /// favorite.
        /// </summary>
        void SetOrder(DBFavoriteAliasWrapper sourceAlias, DBFavoriteAliasWrapper destinationAlias);
        void SetIsVisible(DBFavoriteAliasWrapper alias, bool isVisible);
    }
}
