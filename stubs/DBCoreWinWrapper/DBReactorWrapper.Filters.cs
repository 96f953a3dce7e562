// Stand-in for DBCoreWinWrapper.DBReactorWrapper (outside native database wrapper): working replacement, the album, smart filter and favourite alias tables.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace DBCoreWinWrapper
{
    public partial class DBReactorWrapper
    {
        private const string RecentDaysCondition = "$MAT_FUNCTION[currentDate-30*dayInterval]";

        /// <summary>
        /// Name, user attribute condition and EXIF condition of each default smart filter. The
        /// conditions use the columns of CreateAttributesTable; $MAT_FUNCTION[...] is evaluated by
        /// the caller before the query is built (currentDate: now in Unix seconds, dayInterval:
        /// seconds of a day).
        /// </summary>
        private static readonly Dictionary<DefaultSmartFiltersEnum, string[]> DefaultSmartFilters = new Dictionary<DefaultSmartFiltersEnum, string[]>
        {
            [DefaultSmartFiltersEnum.Root] = new[] { "Favorites", null, null },
            [DefaultSmartFiltersEnum.AllPhotos] = new[] { "All Photos", "Trash = false AND IsLost = false", null },
            [DefaultSmartFiltersEnum.OnThisDay] = new[] { "On This Day", "Trash = false AND IsLost = false", "CaptureMonthDay = CurrentMonthDay AND CaptureYear <> CurrentYear" },
            [DefaultSmartFiltersEnum.Trash] = new[] { "Trash", "Trash = true AND IsLost = false", null },
            [DefaultSmartFiltersEnum.Picked] = new[] { "Picked", "Trash = false AND IsLost = false AND Marker = 1", null },
            [DefaultSmartFiltersEnum.Rejected] = new[] { "Rejected", "Trash = false AND IsLost = false AND Marker = 2", null },
            [DefaultSmartFiltersEnum.RecentAdded] = new[] { "Recently Added", "Trash = false AND IsLost = false", null },
            [DefaultSmartFiltersEnum.RecentEdits] = new[] { "Recent Edits", "Trash = false AND IsLost = false AND EditDate > " + RecentDaysCondition, null },
            [DefaultSmartFiltersEnum.Rated] = new[] { "Rated", "Trash = false AND Rating > 0", null },
            [DefaultSmartFiltersEnum.Unflagged] = new[] { "Unflagged", "Trash = false AND Marker = 0", null },
            [DefaultSmartFiltersEnum.OpenedImages] = new[] { "Opened Images", "Opened = true", null },
            [DefaultSmartFiltersEnum.LostEdits] = new[] { "Lost Edits", "IsLost = true", null },
            [DefaultSmartFiltersEnum.Search] = new[] { "Search", null, null }
        };

        /// <summary>
        /// Root is 1, then every other default filter in enum order; -1 for Unknown.
        /// </summary>
        public static int GetDefaultSmartFilterId(DefaultSmartFiltersEnum type)
        {
            return type == DefaultSmartFiltersEnum.Unknown ? -1 : (int)type + 1;
        }

        public DBFilterWrapper GetRootFilter()
        {
            return Read(() => Tables.Filters.Values.Where(x => x.ParentId == NoParentId).Select(ReadEntity).FirstOrDefault());
        }

        public List<DBFilterWrapper> GetChildFilters(DBFilterWrapper parent)
        {
            return Read(() => Tables.Filters.Values.Where(x => x.ParentId == parent.Id).Select(ReadEntity).ToList());
        }

        public DBFilterWrapper AddFilter(long parentId, string name)
        {
            return Write(() =>
            {
                var filter = new DBFilterWrapper { Id = NextId(), ParentId = parentId, Name = name };
                Tables.Filters[filter.Id] = filter;
                return ReadEntity(filter);
            });
        }

        /// <summary>
        /// Stores name and parent of an existing album, or adds the album and writes its new id
        /// into it.
        /// </summary>
        public void UpdateOrAddFilter(DBFilterWrapper filter)
        {
            Write(() =>
            {
                if (!Tables.Filters.ContainsKey(filter.Id))
                {
                    filter.Id = NextId();
                }

                var stored = Clone(filter);
                stored.FavoriteAlias = null;
                Tables.Filters[filter.Id] = stored;
            });
        }

        /// <summary>
        /// Removes the album with its sub-albums, their image links and aliases; the images stay.
        /// </summary>
        public void RemoveFilter(DBFilterWrapper filter)
        {
            Write(() =>
            {
                var ids = new List<long> { filter.Id };
                for (var i = 0; i < ids.Count; i++)
                {
                    ids.AddRange(Tables.Filters.Values.Where(x => x.ParentId == ids[i]).Select(x => x.Id));
                }

                foreach (var id in ids)
                {
                    Tables.Filters.Remove(id);
                    Tables.FilterImages.Remove(id);
                    Tables.FavoriteAliases.RemoveAll(x => x.EntityType == DBEntityTypeEnum.Filter && x.EntityId == id);
                }
            });
        }

        public void AddImageToFilter(IDBImageWrapper image, DBFilterWrapper filter)
        {
            Write(() =>
            {
                if (!Tables.FilterImages.TryGetValue(filter.Id, out var imageIds))
                {
                    Tables.FilterImages[filter.Id] = imageIds = new List<long>();
                }

                if (!imageIds.Contains(image.Id))
                {
                    imageIds.Add(image.Id);
                }
            });
        }

        public void RemoveImageFromFilter(IDBImageWrapper image, DBFilterWrapper filter)
        {
            Write(() =>
            {
                if (Tables.FilterImages.TryGetValue(filter.Id, out var imageIds))
                {
                    imageIds.Remove(image.Id);
                }
            });
        }

        public List<IDBImageWrapper> GetFilterImages(DBFilterWrapper filter)
        {
            return Read(() => Tables.FilterImages.TryGetValue(filter.Id, out var imageIds)
                ? imageIds.Where(Tables.Images.ContainsKey).Select(id => ReadImage(Tables.Images[id])).ToList()
                : new List<IDBImageWrapper>());
        }

        public DBSmartFilterWrapper GetSmartFilter(int id)
        {
            return Read(() => Tables.SmartFilters.TryGetValue(id, out var smartFilter) ? ReadEntity(smartFilter) : null);
        }

        public DBSmartFilterWrapper GetSmartFilter(DefaultSmartFiltersEnum type)
        {
            return GetSmartFilter(GetDefaultSmartFilterId(type));
        }

        public List<DBSmartFilterWrapper> GetChildSmartFilters(DBSmartFilterWrapper parent)
        {
            return Read(() => Tables.SmartFilters.Values.Where(x => x.ParentId == parent.Id).Select(ReadEntity).ToList());
        }

        public ICollection<DBFavoriteAliasWrapper> GetAllFavoriteAliases()
        {
            return Read(() => Tables.FavoriteAliases.Select(Clone).ToList());
        }

        /// <summary>
        /// Gives the alias a new id, binds it to the entity (replacing an alias the entity had) and
        /// sets it as the entity's FavoriteAlias.
        /// </summary>
        public void AddFavoriteAlias(DBBaseEntity entity, DBFavoriteAliasWrapper alias)
        {
            Write(() =>
            {
                Tables.FavoriteAliases.RemoveAll(x => x.EntityType == entity.EntityType && x.EntityId == entity.Id);
                alias.Id = NextId();
                alias.EntityType = entity.EntityType;
                alias.EntityId = entity.Id;
                Tables.FavoriteAliases.Add(Clone(alias));
                entity.FavoriteAlias = alias;
            });
        }

        public void RemoveFavoriteAlias(DBBaseEntity entity, DBFavoriteAliasWrapper alias)
        {
            Write(() =>
            {
                Tables.FavoriteAliases.RemoveAll(x => x.Id == alias?.Id || (x.EntityType == entity.EntityType && x.EntityId == entity.Id));
                entity.FavoriteAlias = null;
            });
        }

        public void UpdateFavoriteAlias(DBFavoriteAliasWrapper alias)
        {
            Write(() =>
            {
                var stored = Tables.FavoriteAliases.FirstOrDefault(x => x.Id == alias.Id);
                if (stored != null)
                {
                    stored.Order = alias.Order;
                    stored.IsFavorite = alias.IsFavorite;
                }
            });
        }

        /// <summary>
        /// NormalizeByOrder renumbers the aliases 1, 2, 3... keeping their order.
        /// </summary>
        public void NormalizeTable(NormalizeTableType tableType)
        {
            Write(() =>
            {
                var order = 1;
                foreach (var alias in Tables.FavoriteAliases.OrderBy(x => x.Order).ToList())
                {
                    alias.Order = order++;
                }
            });
        }

        /// <summary>
        /// Adds the default smart filters that are missing, each but Root with a favourite alias.
        /// </summary>
        private void AddDefaultSmartFilters()
        {
            var rootId = GetDefaultSmartFilterId(DefaultSmartFiltersEnum.Root);
            foreach (var pair in DefaultSmartFilters)
            {
                var id = GetDefaultSmartFilterId(pair.Key);
                if (Tables.SmartFilters.ContainsKey(id))
                {
                    continue;
                }

                var smartFilter = new DBSmartFilterWrapper
                {
                    Id = id,
                    ParentId = pair.Key == DefaultSmartFiltersEnum.Root ? NoParentId : rootId,
                    Name = pair.Value[0],
                    Identifier = pair.Key.ToString(),
                    FilterConditions = CreateFilterConditions(pair.Value[1], pair.Value[2])
                };
                Tables.SmartFilters[id] = smartFilter;
                if (pair.Key != DefaultSmartFiltersEnum.Root)
                {
                    var order = Tables.FavoriteAliases.Count == 0 ? 1 : Tables.FavoriteAliases.Max(x => x.Order) + 1;
                    Tables.FavoriteAliases.Add(new DBFavoriteAliasWrapper(DBEntityTypeEnum.SmartFilter, id, order) { Id = NextId() });
                }
            }
        }

        /// <summary>
        /// The JSON the caller reads back; empty when there is no condition at all.
        /// </summary>
        private static string CreateFilterConditions(string userAttributesCondition, string exivAttributesCondition)
        {
            var conditions = new Dictionary<string, string>();
            if (userAttributesCondition != null)
            {
                conditions["userAttributesCondition"] = userAttributesCondition;
            }

            if (exivAttributesCondition != null)
            {
                conditions["exivAttributesCondition"] = exivAttributesCondition;
            }

            return conditions.Count == 0 ? string.Empty : JsonConvert.SerializeObject(conditions);
        }
    }
}
