/*
 * Keeps favorite shortcuts for folders and collections in step between the database, through
 * _dbManager, and the favorites node of _storage. Each change writes to the database first and
 * then updates RootFavoritesNode by adding or removing a shortcut or refreshing its order. Aliases
 * are sorted by a float Order. Placing an alias after another gives it the midpoint between that
 * alias and the alias after it. When that gap gets too small, the stored orders are normalized
 * before the midpoint is taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;
using Common.Infrastructure.Extensions;

namespace Sydalin.DAM.Core.Managers
{
    public class FavoriteShortcutsManager : IFavoriteShortcutsManager
    {
        /// <summary>
        /// Smallest gap allowed between a destination alias's order and its successor's before
        /// GetOrderByAlias normalizes the stored orders; repeated halving of one gap would
        /// otherwise soon run out of float precision.
        /// </summary>
        public const double DeltaBetweenNeighboringOrders = 0.00001;
        private readonly IDBManager _dbManager;
        private readonly DAMStorage _storage;

        internal FavoriteShortcutsManager(IDBManager dbManager, DAMStorage storage)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
        }

        /// <summary>
        /// Does nothing when the folder already has an alias, so this never adds a folder twice; a
        /// null alias appends the new alias after the highest stored order.
        /// </summary>
        public void AddToFavorites(FolderNodeModel folder, DBFavoriteAliasWrapper alias)
        {
            var dbFolder = folder.DBFolder;
            if (dbFolder.FavoriteAlias == null)
            {
                AddToFavorites(dbFolder, alias);
                _storage.RootFavoritesNode.AddShortcut(folder);
            }
        }

        public void AddToFavorites(CollectionNodeModel album, DBFavoriteAliasWrapper destinationAlias)
        {
            var collection = album.DBCollection;
            if (collection.FavoriteAlias == null)
            {
                AddToFavorites(collection, destinationAlias);
                _storage.RootFavoritesNode.AddShortcut(album);
            }
        }

        /// <summary>
        /// Takes the alias from the folder itself and passes it on without a null check, then drops
        /// the shortcut from the favorites node.
        /// </summary>
        public void RemoveFromFavorites(FolderNodeModel folder)
        {
            DBRefFolderWrapper dbFolder = folder.DBFolder;
            DBFavoriteAliasWrapper alias = dbFolder.FavoriteAlias;
            _dbManager.RemoveFavoriteAlias(dbFolder, alias);
            _storage.RootFavoritesNode.RemoveShortcut(folder);
        }

        public void RemoveFromFavorites(CollectionNodeModel album)
        {
            var collection = album.DBCollection;
            DBFavoriteAliasWrapper alias = collection.FavoriteAlias;
            _dbManager.RemoveFavoriteAlias(collection, alias);
            _storage.RootFavoritesNode.RemoveShortcut(album);
        }

        /// <summary>
        /// Writes nothing to the database: it only shows a shortcut for a collection whose alias is
        /// already stored.
        /// </summary>
        public void TryAddToFavorites(CollectionNodeModel album)
        {
            if (album.DBCollection.FavoriteAlias != null)
            {
                _storage.RootFavoritesNode.AddShortcut(album);
            }
        }

        public void TryAddToFavorites(FolderNodeModel folder)
        {
            if (folder.DBFolder.FavoriteAlias != null)
            {
                _storage.RootFavoritesNode.AddShortcut(folder);
            }
        }

        /// <summary>
        /// Gives the source alias the midpoint between the destination alias and the alias after
        /// it, so the source sorts right after the destination; RefreshOrder runs after the update
        /// so the node sees the stored order.
        /// </summary>
        public void SetOrder(DBFavoriteAliasWrapper sourceAlias, DBFavoriteAliasWrapper destinationAlias)
        {
            if (sourceAlias == null || destinationAlias == null)
            {
                return;
            }

            float order = GetOrderByAlias(destinationAlias);
            sourceAlias.Order = order;
            _dbManager.UpdateFavoriteAlias(sourceAlias);
            _storage.RootFavoritesNode.RefreshOrder();
        }

        public void SetIsVisible(DBFavoriteAliasWrapper alias, bool isVisible)
        {
            if (alias == null)
            {
                return;
            }

            alias.IsFavorite = isVisible;
            _dbManager.UpdateFavoriteAlias(alias);
            _storage.RootFavoritesNode.RefreshOrder();
        }

        private void AddToFavorites(DBBaseEntity dbEntity, DBFavoriteAliasWrapper destinationAlias)
        {
            // With stored orders 1, 2 and 3 and no destination, the new alias gets 4; with a
            // destination at order 1 it gets 1.5.
            float order = destinationAlias != null ? GetOrderByAlias(destinationAlias) : GetMaxOrderValue() + 1;
            DBFavoriteAliasWrapper alias = new DBFavoriteAliasWrapper(dbEntity.EntityType, dbEntity.Id, order);
            _dbManager.AddFavoriteAlias(dbEntity, alias);
        }

        /// <summary>
        /// Returns the midpoint between the alias's order and the order from GetNextOrderValue:
        /// orders 1 and 2 give 1.5, and a last alias at 3 is paired with 4, giving 3.5.
        /// </summary>
        private float GetOrderByAlias(DBFavoriteAliasWrapper alias)
        {
            float order = GetNextOrderValue(alias);
            float aliasOrder = alias.Order;
            if (Math.Abs(order - aliasOrder) < DeltaBetweenNeighboringOrders)
            {
                // Normalizing rewrites every stored order, so the next value has to be read again.
                // The alias's own Order is read again from the stored aliases as well.
                _dbManager.NormalizeFavoriteAliasesTable(NormalizeTableType.NormalizeByOrder);
                order = GetNextOrderValue(alias);
                DBFavoriteAliasWrapper storedAlias = _dbManager.GetAllFavoriteAliases().FirstOrDefault(x => x != null && x.Id == alias.Id);
                aliasOrder = storedAlias != null ? storedAlias.Order : aliasOrder;
            }

            return (aliasOrder + order) / 2;
        }

        /// <summary>
        /// Finds the alias by Id among all stored aliases sorted by Order and returns the order of
        /// the one after it, or the highest order plus 1 when it is last or followed by null; if
        /// the Id is not found, the result stays 0.
        /// </summary>
        private float GetNextOrderValue(DBFavoriteAliasWrapper alias)
        {
            List<DBFavoriteAliasWrapper> orderedAliases = _dbManager.GetAllFavoriteAliases().OrderBy(x => x.Order).ToList();
            float nextOrder = 0;
            using (List<DBFavoriteAliasWrapper>.Enumerator enumerator = orderedAliases.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DBFavoriteAliasWrapper currentAlias = enumerator.Current;
                    if (currentAlias == null || currentAlias.Id != alias.Id)
                    {
                        continue;
                    }

                    nextOrder = enumerator.MoveNext() && enumerator.Current != null ? enumerator.Current.Order : orderedAliases.Select(x => x.Order).Max() + 1;
                    break;
                }
            }

            return nextOrder;
        }

        /// <summary>
        /// Returns 0 when no aliases are stored, so the first appended alias gets order 1.
        /// </summary>
        private float GetMaxOrderValue() => _dbManager.GetAllFavoriteAliases().Select(x => x.Order).DefaultIfEmpty().Max();
    }
}
