/*
 * Resolves file-system paths to volume models and to cached, database-backed FolderPathModel
 * records. Init must run first: it builds the table linking drive root names to serial numbers,
 * loads volumes, loads paths (which find their volume by id), and only then listens for device
 * changes. Any stored volume other than the default is matched to a current drive by serial number
 * and is flagged inaccessible when no drive carries it. Path models are cached in the storage's
 * PathCache by id and by full path.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Core;
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Extensions;
using Common.Native.Helpers;
using Common.Native.Helpers.Enums;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;
using Unity;

namespace Sydalin.DAM.Core.Managers
{
    public class PathManager : IPathManager
    {
        private readonly DeviceNotificationListener _deviceNotificationListener;
        /// <summary>
        /// Links drive root names to volume serial numbers and can be searched by either key. It is
        /// built in Init and kept current as drives appear or go away.
        /// </summary>
        private DoubleKeyLazyConcurrentDictionary<string, string, VolumeLetterSerialNumberLink> _volumeLetterToSerialNumberLink;

        private readonly IDBManager _dbManager;
        private readonly DAMStorage _storage;

        /// <summary>
        /// This is the volume that InitVolumesFromDB treats as the default. It gets an empty root
        /// name, and GetVolumeModelForPath falls back to it.
        /// </summary>
        public int DefaultVolumeId => 1;

        [InjectionConstructor]
        public PathManager(DAMStorage storage, IDBManager dbManager, DeviceNotificationListener deviceNotificationListener)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _deviceNotificationListener = deviceNotificationListener.OrThrowIfNull((nameof(deviceNotificationListener)));
        }

        public FolderPathModel GetPathModelById(long pathId)
        {
            // On a cache hit the shared model is returned. On a miss the model is read from the
            // database and stored under this id.
            return _storage.PathCache.GetOrAddByFirstKey(pathId, CreatePathModelById);
        }

        public VolumeModel GetVolumeModelForNewFolder(string folderPath, FolderNodeModel parent)
        {
            // A folder placed directly under the root resolves its volume from its own path. Any
            // deeper folder inherits its parent's volume.
            return parent == _storage.RootFolder ? GetVolumeModelForPath(folderPath) : parent.FolderPathModel.Volume;
        }

        public FolderPathModel GetPathModelWithoutFolder(string path)
        {
            var volume = GetVolumeModelForPath(path);
            FolderPathModel pathModel = null;
            // This works on the parent directory: for D:\Photos\Trip the recorded path is
            // D:\Photos, made relative to the volume before lookup.
            var pathWithoutFolder = System.IO.Path.GetDirectoryName(path);
            var relativePath = volume.GetPathWithoutVolume(pathWithoutFolder);
            var pathId = _dbManager.GetPathId(relativePath, volume);
            // A negative id means the database has no such path, so the path is added and the new
            // model is cached.
            if (pathId >= 0)
            {
                pathModel = GetPathModelById(pathId);
            }
            else
            {
                var dbPath = _dbManager.AddPath(relativePath, volume);
                pathModel = new FolderPathModel(_dbManager, this, dbPath, volume);
                _storage.PathCache.TryAdd(pathModel);
            }
            return pathModel;
        }

        public async Task<FolderPathModel> GetPathModelWithoutFolderAsync(string path)
        {
            var volume = GetVolumeModelForPath(path);
            FolderPathModel pathModel = null;
            var pathWithoutFolder = System.IO.Path.GetDirectoryName(path);
            var relativePath = volume.GetPathWithoutVolume(pathWithoutFolder);
            // The steps match GetPathModelWithoutFolder, except that the database lookup and
            // insert are awaited.
            var pathId = await _dbManager.GetPathIdAsync(relativePath, volume);
            if (pathId >= 0)
            {
                pathModel = GetPathModelById(pathId);
            }
            else
            {
                var dbPath = await _dbManager.AddPathAsync(relativePath, volume);
                pathModel = new FolderPathModel(_dbManager, this, dbPath, volume);
                _storage.PathCache.TryAdd(pathModel);
            }
            return pathModel;
        }

        public void InitVolumesFromDB()
        {
            foreach (var dbVolumeWrapper in _dbManager.GetVolumes())
            {
                VolumeModel volumeModel = null;
                if (dbVolumeWrapper.Id == DefaultVolumeId)
                {
                    volumeModel = new VolumeModel(dbVolumeWrapper, true);
                    volumeModel.RootName = string.Empty;
                    _storage.Volumes.Add(volumeModel);
                    _storage.DefaultVolume = volumeModel;
                }
                else
                {
                    volumeModel = new VolumeModel(dbVolumeWrapper, false);
                    var rootName = string.Empty;
                    var serialNumber = volumeModel.VolumeInfoModel?.VolumeSerialNumber;
                    // A stored volume is reachable only if a current drive reports the same serial
                    // number. That drive's root name becomes the volume's root.
                    if (serialNumber != null
                        && _volumeLetterToSerialNumberLink.TryGetValueBySecondKey(serialNumber, out var letterSerialNumberLink))
                    {
                        rootName = letterSerialNumberLink.VolumeLetter;
                    }

                    volumeModel.RootName = rootName;
                    // Without a matching drive the volume keeps an empty root and stays
                    // inaccessible until OnVolumeChanged sees its drive added.
                    if (string.IsNullOrEmpty(rootName))
                    {
                        volumeModel.SetIsAccessible(false);
                    }

                    _storage.Volumes.Add(volumeModel);
                }

                // This check runs after every volume, so the database must return the default
                // volume first; otherwise startup throws.
                if (_storage.DefaultVolume == null)
                {
                    throw new Exception("Default volume can't be uninitialized before program start!");
                }
            }
        }

        public void InitPathsFromDB()
        {
            foreach (var dbPath in _dbManager.GetAllPaths())
            {
                var pathModel = CreatePathModel(dbPath);
                if (pathModel != null)
                {
                    _storage.PathCache.TryAdd(pathModel);
                }
            }
        }

        public VolumeModel GetVolumeModelForPath(string path)
        {
            var rootName = VolumeHelper.GetRootNameFromPath(path);
            // Matching is by exact root name. An unknown root gets a new volume registered if
            // possible, otherwise the default volume is used.
            var volume = _storage.Volumes.FirstOrDefault(x => x.RootName == rootName);
            if (volume == null)
            {
                volume = CreateVolumeModel(rootName);
            }
            return volume ?? _storage.DefaultVolume;
        }

        public void UpdatePathsCache(DBRefFolderNodeWrapper refFolderNodeWrapper, VolumeModel volumeModel)
        {
            // The method recurses through the folder subtree, so every cached descendant picks up
            // the volume's current root.
            DBPathWrapper dbPath = refFolderNodeWrapper.FolderWithPath.DbPath;
            UpdateCachedFolderPath(dbPath, volumeModel);

            foreach (DBRefFolderNodeWrapper childNode in refFolderNodeWrapper.Children)
            {
                UpdatePathsCache(childNode, volumeModel);
            }
        }

        private void UpdateCachedFolderPath(DBPathWrapper dbPath, VolumeModel volumeModel)
        {
            // Uncached paths are skipped. The old full path is read before UpdatePath because it
            // is the second cache key that TryUpdateSecondKey moves.
            if (_storage.PathCache.TryGetValueByFirstKey(dbPath.Id, out FolderPathModel folderPathModel))
            {
                string oldFullPath = folderPathModel.FullPath;
                folderPathModel.UpdatePath(System.IO.Path.Combine(volumeModel.RootName, dbPath.Path.WinPath));
                _storage.PathCache.TryUpdateSecondKey(oldFullPath, folderPathModel);
            }
        }

        private VolumeModel CreateVolumeModel(string rootName)
        {
            VolumeModel volume = null;
            VolumeLetterSerialNumberLink letterSerialNumberLink = GetLetterSerialNumberLink(rootName);
            // A volume is registered only for a drive with a known serial number that is not
            // flagged as duplicated. Otherwise null is returned and the caller uses the default
            // volume.
            if (!string.IsNullOrEmpty(letterSerialNumberLink?.VolumeSerialNumber) && !letterSerialNumberLink.IsDuplicatedVolumeInfo)
            {
                var volumeInfo = new VolumeInfoModel { VolumeSerialNumber = letterSerialNumberLink.VolumeSerialNumber };
                // The database record gets a fresh GUID string as its name, with the serial number
                // stored as JSON volume info.
                volume = new VolumeModel(_dbManager.AddVolume(Guid.NewGuid().ToString(), volumeInfo.ToJson()), volumeInfo, rootName);
                _storage.Volumes.Add(volume);
            }

            return volume;
        }

        public void Init()
        {
            // This must come first, because InitVolumesFromDB matches stored volumes against this
            // table.
            _volumeLetterToSerialNumberLink = VolumeHelper.LinkRootNamesWithVolumeSerialNumbers();

            InitVolumesFromDB();
            InitPathsFromDB();
            // The handler is subscribed last because it looks volumes up in storage.
            _deviceNotificationListener.VolumeChanged += OnVolumeChanged;
        }

        private FolderPathModel CreatePathModelById(long pathId)
        {
            var pathWrapper = _dbManager.GetPathAsync(pathId).Result;
            return CreatePathModel(pathWrapper);
        }

        private FolderPathModel CreatePathModel(DBPathWrapper dbPath)
        {
            FolderPathModel pathModel = null;
            if (dbPath != null)
            {
                var volumeId = dbPath?.VolumeId;
                // A path record without a volume id can't be placed on a volume, so no model is
                // built and InitPathsFromDB leaves it out of the cache.
                if (!volumeId.HasValue)
                {
                    return null;
                }
                var volume = _storage.Volumes.FirstOrDefault(x => x.VolumeId == volumeId);
                pathModel = new FolderPathModel(_dbManager, this, dbPath, volume);
            }
            return pathModel;
        }

        private VolumeLetterSerialNumberLink GetLetterSerialNumberLink(string rootName)
        {
            // A cached link is used when present. Otherwise the drive's serial number is read, and
            // a root with no serial number yields null and nothing is cached.
            if (!_volumeLetterToSerialNumberLink.TryGetValueByFirstKey(rootName, out var result))
            {
                var serialNumber = VolumeHelper.GetVolumeSerialNumberByRootName(rootName);
                if (!string.IsNullOrEmpty(serialNumber))
                {
                    result = new VolumeLetterSerialNumberLink
                    {
                        VolumeLetter = rootName,
                        VolumeSerialNumber = VolumeHelper.GetVolumeSerialNumberByRootName(rootName),
                        Key = (rootName, serialNumber)
                    };
                    // This runs before TryAdd, so the helper compares the new link against the
                    // links already in the table.
                    VolumeHelper.UpdateVolumeInfoDuplicationStatus(_volumeLetterToSerialNumberLink, result);

                    _volumeLetterToSerialNumberLink.TryAdd(result);
                }
            }
            return result;
        }

        private bool RemoveLetterSerialNumberLink(string rootName)
        {
            // Dropping the link makes the next Added event for this root read the serial number
            // afresh. That way a different drive under the same letter isn't taken for the old
            // one.
            return _volumeLetterToSerialNumberLink.TryRemoveByFirstKey(rootName, out _);
        }

        private void OnVolumeChanged(VolumeChangedEnum volumeChangeType, string rootName)
        {
            // Root names are compared and keyed with a trailing backslash, so one is appended
            // here: D: becomes D:\.
            var nameWithSlashes = $@"{rootName}\";
            switch (volumeChangeType)
            {
                case VolumeChangedEnum.Added:
                    {
                        var letterSerialNumberLink = GetLetterSerialNumberLink(nameWithSlashes);
                        // The returning drive is matched by serial number, so its volume is found
                        // even under a different letter.
                        VolumeModel volume = _storage.Volumes.FirstOrDefault(x => x.VolumeInfoModel?.VolumeSerialNumber == letterSerialNumberLink?.VolumeSerialNumber);
                        if (volume != null)
                        {
                            volume.RootName = nameWithSlashes;
                            volume.SetIsAccessible(true);
                        }
                        break;
                    }
                case VolumeChangedEnum.Removed:
                    {
                        var volume = _storage.Volumes.FirstOrDefault(x => x.RootName == nameWithSlashes);
                        if (volume != null)
                        {
                            RemoveLetterSerialNumberLink(nameWithSlashes);
                            volume.RootName = string.Empty;
                            volume?.SetIsAccessible(false);
                        }
                        break;
                    }
            }
        }
    }
}
