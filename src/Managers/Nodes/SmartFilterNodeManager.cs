/*
 * Builds the tree of default smart-filter nodes under a root favorites node and registers each
 * node in DAMStorage. InitSmartFiltersAsync first creates the root from the database's Root
 * filter. Then, for each type in SmartFilterTypes in list order, it fetches the stored filter and
 * its image query through INodeManager and wraps them in the matching node model. It loads that
 * node's images, attaches it to the root and caches it by database id. Some nodes are also kept in
 * named DAMStorage properties, and the RecentEdits node gets its own child filters from
 * IDBManager. The alias selects the Core DefaultSmartFiltersEnum over the same-named
 * DBCoreWinWrapper enum.
 */
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers.Nodes;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Favorites;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Models.Nodes.SmartFilters;
using Sydalin.DAM.Core.Storages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DBCoreWinWrapper;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;

namespace Sydalin.DAM.Core.Managers.Nodes
{
    public class SmartFilterNodeManager
    {
        private readonly DAMStorage _storage;
        private readonly IDBManager _dbManager;
        private readonly INodeManager _nodeManager;
        private readonly IImagesManager _imagesManager;
        private readonly ISmartFilterNameConverter _smartFilterNameConverter;

        #region List of types that we support

        /// <summary>
        /// A new list is built on each read, and its order is the order of the root's children.
        /// Root is absent because it is built separately; Rated and Unflagged, which
        /// GetDefaultSmartFilterId handles, get no node from InitSmartFiltersAsync.
        /// </summary>
        private List<DefaultSmartFiltersEnum> SmartFilterTypes => new List<DefaultSmartFiltersEnum>() {
                DefaultSmartFiltersEnum.AllPhotos,
                DefaultSmartFiltersEnum.OnThisDay,
                DefaultSmartFiltersEnum.Trash,
                DefaultSmartFiltersEnum.Picked,
                DefaultSmartFiltersEnum.Rejected,
                DefaultSmartFiltersEnum.RecentAdded,
                DefaultSmartFiltersEnum.RecentEdits,
                DefaultSmartFiltersEnum.OpenedImages,
                DefaultSmartFiltersEnum.LostEdits,
                DefaultSmartFiltersEnum.Search
        };

        #endregion

        public SmartFilterNodeManager(
            DAMStorage storage,
            IDBManager dbManager,
            INodeManager nodeManager,
            IImagesManager imagesManager,
            ISmartFilterNameConverter smartFilterNameConverter)
        {
            _storage = storage;
            _dbManager = dbManager;
            _nodeManager = nodeManager;
            _imagesManager = imagesManager;
            _smartFilterNameConverter = smartFilterNameConverter;
        }

        /// <summary>
        /// The same images collection is passed to every node's SetImagesFromDBAsync.
        /// </summary>
        public async Task InitSmartFiltersAsync(List<IDAMImageModel> images)
        {
            // The root must exist first, because each filter model is built with it as parent and
            // added to it. After ConfigureAwait(false), the remaining steps, including the writes
            // to _storage, may run on a thread-pool thread.
            var rootHierarchyModel = await CreateRootFavoritesNodeAsync(_storage, _nodeManager).ConfigureAwait(false);

            foreach (var type in SmartFilterTypes)
            {
                // Filters are built one at a time; each finishes its database reads and image load
                // before the next starts.
                var smartFilter = await GetSmartFilterModelAsync(type, rootHierarchyModel, _storage, _nodeManager, _imagesManager, _dbManager, images).ConfigureAwait(false);
                rootHierarchyModel.AddChild(smartFilter);
                // The cache is keyed by the filter's database id and filled with Add, unlike the
                // TryAdd used for RecentEdits children.
                _storage.SmartFilterCache.Add(smartFilter.DBSmartFilter.Id, smartFilter);
            }
        }

        private async Task<RootFavoritesNodeModel> CreateRootFavoritesNodeAsync(DAMStorage storage, INodeManager nodeManager)
        {
            // The root comes from the database filter stored for DefaultSmartFiltersEnum.Root, and
            // its query is fetched the same way as for the other filters.
            var dbSmartFilterWrapper = await nodeManager.GetSmartFilterAsync(DefaultSmartFiltersEnum.Root).ConfigureAwait(false);

            var query = await nodeManager.GetSmartFilterQueryAsync(dbSmartFilterWrapper).ConfigureAwait(false);

            var model = new RootFavoritesNodeModel(nodeManager, dbSmartFilterWrapper, query);

            // Kept on DAMStorage as a direct reference, in addition to its cache entry.
            storage.RootFavoritesNode = model;

            storage.SmartFilterCache.Add(model.DBSmartFilter.Id, model);

            return model;
        }

        /// <summary>
        /// Uses its parameters rather than the fields for storage and managers; the one exception
        /// is _smartFilterNameConverter, used for OpenedImages.
        /// </summary>
        internal async Task<SmartFilterNodeModel> GetSmartFilterModelAsync(DefaultSmartFiltersEnum type, CatalogNodeModel parentModel, DAMStorage storage, INodeManager nodeManager, IImagesManager imagesManager, IDBManager dbManager, IEnumerable<IDAMImageModel> images)
        {
            var smartFilter = await nodeManager.GetSmartFilterAsync(type).ConfigureAwait(false);

            var query = await nodeManager.GetSmartFilterQueryAsync(smartFilter).ConfigureAwait(false);

            SmartFilterNodeModel model;

            // Each case picks the model subtype. Chained assignments such as
            // storage.AllPhotosNodeModel = new ... also keep a direct storage reference to the
            // AllPhotos, OpenedImages, Trash and Search nodes.
            switch (type)
            {
                case DefaultSmartFiltersEnum.AllPhotos:
                    model = storage.AllPhotosNodeModel = new AllPhotosNodeModel(parentModel, nodeManager, smartFilter, query);
                    break;
                case DefaultSmartFiltersEnum.OnThisDay:
                    model = new OnThisDayNodeModel(type, parentModel, nodeManager, smartFilter, query);
                    break;
                case DefaultSmartFiltersEnum.RecentAdded:
                    model = new RecentAddedNodeModel(parentModel, nodeManager, smartFilter, query);
                    break;
                case DefaultSmartFiltersEnum.OpenedImages:
                    // OpenedImages is the only model given the images manager and the name
                    // converter.
                    model = storage.OpenedImagesNodeModel = new OpenedImagesNodeModel(type, parentModel, nodeManager, imagesManager, _smartFilterNameConverter, smartFilter, query);
                    break;
                case DefaultSmartFiltersEnum.Trash:
                    model = storage.TrashNodeModel = new TrashNodeModel(type, parentModel, nodeManager, smartFilter, query);
                    break;
                case DefaultSmartFiltersEnum.Picked:
                    model = new PickedNodeModel(type, parentModel, nodeManager, smartFilter, query);
                    break;
                case DefaultSmartFiltersEnum.Rejected:
                    model = new RejectedNodeModel(type, parentModel, nodeManager, smartFilter, query);
                    break;
                case DefaultSmartFiltersEnum.RecentEdits:
                    // RecentEdits needs its child filters loaded from the database, so it is built
                    // by a separate async helper.
                    model = await CreateRecentEditsNodeModel(type, parentModel, storage, nodeManager, dbManager, smartFilter, query).ConfigureAwait(false);
                    break;
                case DefaultSmartFiltersEnum.LostEdits:
                    model = new LostEditsNodeModel(type, parentModel, nodeManager, smartFilter, query);
                    break;
                case DefaultSmartFiltersEnum.Search:
                    model = storage.SearchQueriesRootNodeModel = new RecentlySearchedNodeModel(type, parentModel, nodeManager, smartFilter, query);
                    break;
                // No type in SmartFilterTypes reaches this branch; it serves any other value
                // passed to this internal method, such as Rated or Unflagged, with the plain
                // SmartFilterNodeModel.
                default:
                    model = new SmartFilterNodeModel(type, parentModel, nodeManager, smartFilter, query);
                    break;
            }

            // Images are loaded after the model and, for RecentEdits, its children are in place;
            // this call runs on the returned node only, not on those children.
            await model.SetImagesFromDBAsync(images).ConfigureAwait(false);

            return model;
        }

        private async Task<SmartFilterNodeModel> CreateRecentEditsNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel rootModel, DAMStorage storage, INodeManager nodeManager, IDBManager dbManager, DBSmartFilterWrapper dbSmartFilterWrapper, DBImageSelectWrapper query)
        {
            var parentModel = new RecentEditsNodeModel(type, rootModel, nodeManager, dbSmartFilterWrapper, query);

            // Children are looked up in the database through the newly built parent model.
            var childModels = await dbManager.GetChildSmartFiltersAsync(parentModel).ConfigureAwait(false);

            foreach (var childModel in childModels)
            {
                AddChildModel(storage, nodeManager, parentModel, childModel);
            }

            return parentModel;
        }

        private void AddChildModel(DAMStorage storage, INodeManager nodeManager, RecentEditsNodeModel parentModel, DBSmartFilterWrapper dbModel)
        {
            // Children use a different constructor that takes no separate query argument.
            var smartFilterNodeModel = new SmartFilterNodeModel(dbModel, parentModel, nodeManager);

            parentModel.AddChild(smartFilterNodeModel);
            // TryAdd is used, so a child whose id is already cached does not replace the existing
            // entry.
            storage.SmartFilterCache.TryAdd(smartFilterNodeModel.DBSmartFilter.Id, smartFilterNodeModel);
        }

        /// <summary>
        /// Translates the Core enum to the same-named DBCoreWinWrapper value case by case, because
        /// they are separate enum types, then asks DBReactorWrapper for that filter's database id.
        /// Example: Core Trash maps to DBCoreWinWrapper.DefaultSmartFiltersEnum.Trash, and its id
        /// is returned.
        /// </summary>
        public static int GetDefaultSmartFilterId(DefaultSmartFiltersEnum type)
        {
            switch (type)
            {
                case DefaultSmartFiltersEnum.Root:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.Root);
                case DefaultSmartFiltersEnum.AllPhotos:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.AllPhotos);
                case DefaultSmartFiltersEnum.OnThisDay:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.OnThisDay);
                case DefaultSmartFiltersEnum.Trash:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.Trash);
                case DefaultSmartFiltersEnum.Picked:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.Picked);
                case DefaultSmartFiltersEnum.Rejected:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.Rejected);
                case DefaultSmartFiltersEnum.RecentAdded:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.RecentAdded);
                case DefaultSmartFiltersEnum.RecentEdits:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.RecentEdits);
                case DefaultSmartFiltersEnum.Rated:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.Rated);
                case DefaultSmartFiltersEnum.Unflagged:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.Unflagged);
                case DefaultSmartFiltersEnum.OpenedImages:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.OpenedImages);
                case DefaultSmartFiltersEnum.LostEdits:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.LostEdits);
                case DefaultSmartFiltersEnum.Search:
                    return DBReactorWrapper.GetDefaultSmartFilterId(DBCoreWinWrapper.DefaultSmartFiltersEnum.Search);
                default:
                    // Any value without a case above throws ArgumentOutOfRangeException carrying
                    // the parameter name and the value.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
