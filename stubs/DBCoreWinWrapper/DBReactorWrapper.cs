// Stand-in for DBCoreWinWrapper.DBReactorWrapper (outside native database wrapper): working replacement, the catalog tables in memory, saved as JSON to the catalog file (and the previews to the preview file) on every change.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Sydalin.Core.Database;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// All tables of one catalog file. Link tables map an owner id to the ids it refers to.
    /// </summary>
    internal class DBCatalogTables
    {
        public int Version { get; set; }

        public long LastId { get; set; } = 100;

        public List<DBVolumeWrapper> Volumes { get; set; } = new List<DBVolumeWrapper>();

        public Dictionary<long, DBPathWrapper> Paths { get; set; } = new Dictionary<long, DBPathWrapper>();

        public Dictionary<long, DBRefFolderWrapper> Folders { get; set; } = new Dictionary<long, DBRefFolderWrapper>();

        public Dictionary<long, DBImageWrapper> Images { get; set; } = new Dictionary<long, DBImageWrapper>();

        public Dictionary<long, DBUserImgAttribWrapper> UserAttributes { get; set; } = new Dictionary<long, DBUserImgAttribWrapper>();

        public Dictionary<long, DBExivImgAttribWrapper> ExivAttributes { get; set; } = new Dictionary<long, DBExivImgAttribWrapper>();

        public Dictionary<long, DBImageStateWrapper> States { get; set; } = new Dictionary<long, DBImageStateWrapper>();

        /// <summary>Image id to its state ids, in order.</summary>
        public Dictionary<long, List<long>> ImageStates { get; set; } = new Dictionary<long, List<long>>();

        /// <summary>Image id to its current state id.</summary>
        public Dictionary<long, long> CurrentStates { get; set; } = new Dictionary<long, long>();

        public Dictionary<long, DBResourceWrapper> Resources { get; set; } = new Dictionary<long, DBResourceWrapper>();

        /// <summary>State id to the ids of the resources it uses.</summary>
        public Dictionary<long, List<long>> StateResources { get; set; } = new Dictionary<long, List<long>>();

        public Dictionary<long, DBFilterWrapper> Filters { get; set; } = new Dictionary<long, DBFilterWrapper>();

        /// <summary>Album id to the ids of its images.</summary>
        public Dictionary<long, List<long>> FilterImages { get; set; } = new Dictionary<long, List<long>>();

        public Dictionary<long, DBSmartFilterWrapper> SmartFilters { get; set; } = new Dictionary<long, DBSmartFilterWrapper>();

        public List<DBFavoriteAliasWrapper> FavoriteAliases { get; set; } = new List<DBFavoriteAliasWrapper>();
    }

    internal class DBPreviewTables
    {
        public long LastId { get; set; }

        public List<DBPreviewWrapper> Previews { get; set; } = new List<DBPreviewWrapper>();
    }

    /// <summary>
    /// One open catalog. Every member locks, so calls from several threads run one at a time. A
    /// catalog of a newer major version opens read-only: it is read but never written.
    /// </summary>
    public partial class DBReactorWrapper : IDisposable
    {
        private const int DefaultVolumeId = 1;
        private const long NoParentId = -1;

        /// <summary>
        /// Replace: rows with initialised members (e.g. DBPathWrapper.Path) get the stored values.
        /// </summary>
        private static readonly JsonSerializerSettings LoadSettings =
            new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

        private static readonly MethodInfo MemberwiseCloneMethod =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly object _sync = new object();
        private readonly int _majorVersion;
        private string _catalogPath;
        private string _previewPath;
        private bool _readOnly;
        private DBCatalogTables _tables;
        private DBPreviewTables _previewTables;

        public DBReactorWrapper(int majorVersion)
        {
            _majorVersion = majorVersion;
        }

        private DBCatalogTables Tables => _tables ?? throw new DBCoreException("No catalog is open.");

        private DBPreviewTables PreviewTables => _previewTables ?? throw new DBCoreException("No catalog is open.");

        /// <summary>
        /// A missing or empty catalog file becomes a new empty catalog of the current version. A
        /// missing preview file is created empty.
        /// </summary>
        public OpenResultEnum Open(string catalogPath, string previewPath)
        {
            lock (_sync)
            {
                _catalogPath = catalogPath;
                _previewPath = previewPath;
                _readOnly = false;
                _tables = null;
                _previewTables = null;

                var catalogExists = !IsMissing(catalogPath);
                var previewMissing = IsMissing(previewPath);
                _tables = catalogExists ? Load<DBCatalogTables>(catalogPath) : new DBCatalogTables { Version = _majorVersion };
                _previewTables = previewMissing ? new DBPreviewTables() : Load<DBPreviewTables>(previewPath);

                if (_tables.Version > _majorVersion)
                {
                    _readOnly = true;
                    return OpenResultEnum.ReadOnly;
                }

                if (!catalogExists)
                {
                    SaveCatalog();
                }

                if (previewMissing)
                {
                    SavePreviews();
                }

                if (_tables.Version < _majorVersion)
                {
                    return OpenResultEnum.NeedMigrate;
                }

                return previewMissing ? OpenResultEnum.MissingPreviewDB : OpenResultEnum.Ok;
            }
        }

        /// <summary>
        /// Brings the catalog to the current version and adds what is missing: the default volume,
        /// the root folder, the root album and the default smart filters with their aliases.
        /// </summary>
        public void InitializeOpenedCatalog()
        {
            Write(() =>
            {
                var tables = Tables;
                if (tables.Version < _majorVersion)
                {
                    tables.Version = _majorVersion;
                }

                if (tables.Volumes.All(x => x.Id != DefaultVolumeId))
                {
                    tables.Volumes.Insert(0, new DBVolumeWrapper { Id = DefaultVolumeId, Guid = Guid.NewGuid().ToString(), Info = "{}" });
                }

                if (tables.Folders.Values.All(x => x.ParentId != NoParentId))
                {
                    var rootFolder = new DBRefFolderWrapper { Id = NextId(), ParentId = NoParentId, PathId = -1 };
                    tables.Folders[rootFolder.Id] = rootFolder;
                }

                if (tables.Filters.Values.All(x => x.ParentId != NoParentId))
                {
                    var rootFilter = new DBFilterWrapper { Id = NextId(), ParentId = NoParentId, Name = "Albums" };
                    tables.Filters[rootFilter.Id] = rootFilter;
                }

                AddDefaultSmartFilters();
            });
        }

        public void Close()
        {
            lock (_sync)
            {
                _tables = null;
                _previewTables = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Writes the catalog as it is now to backupPath; Open reads that file like any catalog.
        /// </summary>
        public void Backup(string backupPath)
        {
            lock (_sync)
            {
                WriteJson(backupPath, Tables);
            }
        }

        public int GetVersion()
        {
            return Read(() => Tables.Version);
        }

        public void SetDBMainAppVersion(int majorVersion)
        {
            Write(() => Tables.Version = majorVersion);
        }

        /// <summary>
        /// The secondary database is the preview database.
        /// </summary>
        public bool IsSecondaryDBEmpty()
        {
            return Read(() => PreviewTables.Previews.Count == 0);
        }

        private long NextId()
        {
            return ++Tables.LastId;
        }

        private T Read<T>(Func<T> read)
        {
            lock (_sync)
            {
                return read();
            }
        }

        private T Write<T>(Func<T> write)
        {
            lock (_sync)
            {
                var result = write();
                SaveCatalog();
                return result;
            }
        }

        private void Write(Action write)
        {
            lock (_sync)
            {
                write();
                SaveCatalog();
            }
        }

        private T WritePreviews<T>(Func<T> write)
        {
            lock (_sync)
            {
                var result = write();
                SavePreviews();
                return result;
            }
        }

        private void SaveCatalog()
        {
            if (!_readOnly)
            {
                WriteJson(_catalogPath, Tables);
            }
        }

        private void SavePreviews()
        {
            if (!_readOnly && !string.IsNullOrEmpty(_previewPath))
            {
                WriteJson(_previewPath, PreviewTables);
            }
        }

        private static void WriteJson(string path, object tables)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(directory);
            File.WriteAllText(path, JsonConvert.SerializeObject(tables));
        }

        private static bool IsMissing(string path)
        {
            return !File.Exists(path) || new FileInfo(path).Length == 0;
        }

        private static T Load<T>(string path)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), LoadSettings) ?? throw new DBCoreException("Empty database file " + path);
            }
            catch (Exception ex) when (ex is JsonException || ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new DBCoreException("Cannot read database file " + path, ex);
            }
        }

        /// <summary>
        /// A shallow copy, so callers never hold the stored rows.
        /// </summary>
        private static T Clone<T>(T item) where T : class
        {
            return item == null ? null : (T)MemberwiseCloneMethod.Invoke(item, null);
        }

        /// <summary>
        /// A copy of an entity row with its favourite alias attached.
        /// </summary>
        private T ReadEntity<T>(T entity) where T : DBBaseEntity
        {
            var copy = Clone(entity);
            copy.FavoriteAlias = Clone(Tables.FavoriteAliases.FirstOrDefault(x => x.EntityType == copy.EntityType && x.EntityId == copy.Id));
            return copy;
        }

        /// <summary>
        /// The ids of the images that match the query, evaluated with System.Data expressions over
        /// one row per image holding the image, user attribute and EXIF columns (see
        /// CreateAttributesTable). Every image matches a null or empty query.
        /// </summary>
        private HashSet<long> SelectImageIds(DBImageSelectWrapper query, IEnumerable<IDBImageWrapper> images)
        {
            var filter = query?.GetFilterExpression();
            if (string.IsNullOrEmpty(filter))
            {
                return new HashSet<long>(images.Select(x => x.Id));
            }

            var table = CreateAttributesTable(images);
            return new HashSet<long>(table.Select(filter).Select(row => (long)row["Id"]));
        }

        /// <summary>
        /// Columns: every simple property of IDBImageWrapper, IDBUserImgAttribWrapper and
        /// DBExivImgAttribWrapper by its name, plus CaptureYear and CaptureMonthDay (month * 100 +
        /// day of the EXIF DateTime, read as UTC) and CurrentYear and CurrentMonthDay of today. An
        /// image without attributes of its own is read with the stored ones.
        /// </summary>
        private DataTable CreateAttributesTable(IEnumerable<IDBImageWrapper> images)
        {
            var table = new DataTable();
            var sources = new[] { typeof(IDBImageWrapper), typeof(IDBUserImgAttribWrapper), typeof(DBExivImgAttribWrapper) }
                .Select(type => type.GetProperties().Where(p => p.PropertyType.IsPrimitive || p.PropertyType == typeof(string)).ToList())
                .ToList();
            foreach (var property in sources.SelectMany(x => x))
            {
                table.Columns.Add(property.Name, property.PropertyType);
            }

            foreach (var name in new[] { "CaptureYear", "CaptureMonthDay", "CurrentYear", "CurrentMonthDay" })
            {
                table.Columns.Add(name, typeof(int));
            }

            var today = DateTime.Now;
            foreach (var image in images)
            {
                Tables.UserAttributes.TryGetValue(image.Id, out var storedUser);
                Tables.ExivAttributes.TryGetValue(image.Id, out var storedExiv);
                var exiv = image.ExivAttributes ?? storedExiv ?? new DBExivImgAttribWrapper();
                var rowSources = new object[] { image, image.UserAttributes ?? storedUser ?? new DBUserImgAttribWrapper(), exiv };
                var row = table.NewRow();
                for (var i = 0; i < sources.Count; i++)
                {
                    foreach (var property in sources[i])
                    {
                        row[property.Name] = property.GetValue(rowSources[i]) ?? DBNull.Value;
                    }
                }

                var capture = DateTimeOffset.FromUnixTimeSeconds(exiv.DateTime).UtcDateTime;
                row["CaptureYear"] = capture.Year;
                row["CaptureMonthDay"] = capture.Month * 100 + capture.Day;
                row["CurrentYear"] = today.Year;
                row["CurrentMonthDay"] = today.Month * 100 + today.Day;
                table.Rows.Add(row);
            }

            return table;
        }
    }
}
