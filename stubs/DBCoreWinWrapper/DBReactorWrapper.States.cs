// Stand-in for DBCoreWinWrapper.DBReactorWrapper (outside native database wrapper): working replacement, the edit state, resource and preview tables.
using System.Collections.Generic;
using System.Linq;

namespace DBCoreWinWrapper
{
    public partial class DBReactorWrapper
    {
        public IDBImageStateWrapper CreateImageState(string guid, string name, string data, string hash, bool isOriginal, string cropInfo, long imageOrientation)
        {
            return Write(() => Clone(AddStateRow(guid, name, data, hash, isOriginal, cropInfo, imageOrientation)));
        }

        /// <summary>
        /// Creates the states in order and binds each to its resource files.
        /// </summary>
        public List<IDBImageStateWrapper> CreateImageStates(List<IDBImageStateData> statesData)
        {
            return Write(() => statesData.Select(data =>
            {
                var state = AddStateRow(data.Guid, data.Name, data.Data, data.Hash, data.IsOriginal, data.CropInfo, data.ImageOrientation);
                BindResources(state.Id, data.ResourcesNames ?? new List<OSPath>());
                return (IDBImageStateWrapper)Clone(state);
            }).ToList());
        }

        /// <summary>
        /// Null when the image has no current state.
        /// </summary>
        public IDBImageStateWrapper GetImageCurrentState(IDBImageWrapper image)
        {
            return Read(() => Tables.CurrentStates.TryGetValue(image.Id, out var stateId) ? ReadState(stateId) : null);
        }

        public IEnumerable<IDBImageStateWrapper> GetImageStates(IDBImageWrapper image)
        {
            return Read(() => Tables.ImageStates.TryGetValue(image.Id, out var stateIds)
                ? stateIds.Select(ReadState).Where(x => x != null).ToList()
                : new List<IDBImageStateWrapper>());
        }

        /// <summary>
        /// Image id to current state, for the images that have one.
        /// </summary>
        public Dictionary<long, IDBImageStateWrapper> GetCurrentStates(IEnumerable<IDBImageWrapper> images)
        {
            return Read(() =>
            {
                var result = new Dictionary<long, IDBImageStateWrapper>();
                foreach (var image in images)
                {
                    if (Tables.CurrentStates.TryGetValue(image.Id, out var stateId) && Tables.States.ContainsKey(stateId))
                    {
                        result[image.Id] = ReadState(stateId);
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Makes the state current, adding it to the image's states when it is not among them.
        /// </summary>
        public void SetImageCurrentState(IDBImageWrapper image, IDBImageStateWrapper state)
        {
            Write(() =>
            {
                if (!Tables.Images.ContainsKey(image.Id) || !Tables.States.ContainsKey(state.Id))
                {
                    return;
                }

                if (!Tables.ImageStates.TryGetValue(image.Id, out var stateIds))
                {
                    Tables.ImageStates[image.Id] = stateIds = new List<long>();
                }

                if (!stateIds.Contains(state.Id))
                {
                    stateIds.Add(state.Id);
                }

                Tables.CurrentStates[image.Id] = state.Id;
            });
        }

        public void SetImageStates(IDBImageWrapper image, IEnumerable<IDBImageStateWrapper> states)
        {
            Write(() => SetStateRows(image.Id, states));
        }

        public void SetImagesStates(Dictionary<IDBImageWrapper, IEnumerable<IDBImageStateWrapper>> imagesStates)
        {
            Write(() =>
            {
                foreach (var pair in imagesStates)
                {
                    SetStateRows(pair.Key.Id, pair.Value);
                }
            });
        }

        /// <summary>
        /// Sets each image's states and makes States[CurrentStateIndex] current (none when the index
        /// is out of range).
        /// </summary>
        public void SetImagesStatesWithCurrent(IEnumerable<SetImageStatesDTO> setImageStatesDTOs)
        {
            Write(() =>
            {
                foreach (var dto in setImageStatesDTOs)
                {
                    var states = dto.States ?? new List<IDBImageStateWrapper>();
                    SetStateRows(dto.Image.Id, states);
                    Tables.CurrentStates.Remove(dto.Image.Id);
                    if (dto.CurrentStateIndex >= 0 && dto.CurrentStateIndex < states.Count && Tables.Images.ContainsKey(dto.Image.Id))
                    {
                        Tables.CurrentStates[dto.Image.Id] = states[dto.CurrentStateIndex].Id;
                    }
                }
            });
        }

        /// <summary>
        /// Removes the states that no image refers to, with their resource links.
        /// </summary>
        public void RemoveDanglingStates()
        {
            Write(RemoveDanglingStateRows);
        }

        public void ClearDanglingHistoryStates()
        {
            Write(RemoveDanglingStateRows);
        }

        public IEnumerable<IDBImageStateWrapper> GetDanglingImageHistoryStates()
        {
            return Read(() => GetDanglingStateIds().Select(ReadState).ToList());
        }

        public bool BindStateWithResources(IDBImageStateWrapper state, IEnumerable<OSPath> paths)
        {
            return Write(() => Tables.States.ContainsKey(state.Id) && BindResources(state.Id, paths));
        }

        /// <summary>
        /// Binds the state to every resource of the base state.
        /// </summary>
        public bool BindStateWithResourcesFromBaseStateID(IDBImageStateWrapper state, long baseStateId)
        {
            return Write(() =>
            {
                if (!Tables.States.ContainsKey(state.Id) || !Tables.States.ContainsKey(baseStateId))
                {
                    return false;
                }

                var resourceIds = GetResourceIds(state.Id);
                if (Tables.StateResources.TryGetValue(baseStateId, out var baseResourceIds))
                {
                    resourceIds.AddRange(baseResourceIds.Where(x => !resourceIds.Contains(x)).ToList());
                }

                return true;
            });
        }

        public List<DBResourceWrapper> GetResourcesByHistoryState(IDBImageStateWrapper state)
        {
            return GetResourcesByHistoryStateID(state.Id);
        }

        public List<DBResourceWrapper> GetResourcesByHistoryStateID(long stateId)
        {
            return Read(() => Tables.StateResources.TryGetValue(stateId, out var resourceIds)
                ? resourceIds.Where(Tables.Resources.ContainsKey).Select(id => Clone(Tables.Resources[id])).ToList()
                : new List<DBResourceWrapper>());
        }

        /// <summary>
        /// Null when no resource has that path.
        /// </summary>
        public DBResourceWrapper GetResourceByPath(OSPath path)
        {
            return Read(() => Clone(Tables.Resources.Values.FirstOrDefault(x => x.Path == path.WinPath)));
        }

        public void RemoveResource(DBResourceWrapper resource)
        {
            Write(() =>
            {
                Tables.Resources.Remove(resource.Id);
                foreach (var resourceIds in Tables.StateResources.Values)
                {
                    resourceIds.Remove(resource.Id);
                }
            });
        }

        /// <summary>
        /// The resources that no state uses.
        /// </summary>
        public List<DBResourceWrapper> GetDanglingResources()
        {
            return Read(() => GetDanglingResourceRows().Select(Clone).ToList());
        }

        public void ClearDanglingResources()
        {
            Write(() => GetDanglingResourceRows().ForEach(x => Tables.Resources.Remove(x.Id)));
        }

        /// <summary>
        /// Adds the preview record, replacing one with the same preview id.
        /// </summary>
        public DBPreviewWrapper AddPreview(OSPath fullPath, string previewId, string imageGuid, int width, long fileSize, int type, long modificationDate)
        {
            return WritePreviews(() =>
            {
                PreviewTables.Previews.RemoveAll(x => x.PreviewId == previewId);
                var preview = new DBPreviewWrapper
                {
                    Id = ++PreviewTables.LastId,
                    Path = fullPath.WinPath,
                    PreviewId = previewId,
                    FileSize = fileSize,
                    ModificationDate = modificationDate
                };
                PreviewTables.Previews.Add(preview);
                return Clone(preview);
            });
        }

        /// <summary>
        /// Null when no preview has that id.
        /// </summary>
        public DBPreviewWrapper UpdatePreviewDate(string previewId, long modificationDate)
        {
            return WritePreviews(() =>
            {
                var preview = PreviewTables.Previews.FirstOrDefault(x => x.PreviewId == previewId);
                if (preview != null)
                {
                    preview.ModificationDate = modificationDate;
                }

                return Clone(preview);
            });
        }

        /// <summary>
        /// The least recently used previews first.
        /// </summary>
        public List<DBPreviewWrapper> GetOldestPreviews(int count)
        {
            return Read(() => PreviewTables.Previews.OrderBy(x => x.ModificationDate).Take(count).Select(Clone).ToList());
        }

        public void RemovePreview(DBPreviewWrapper preview)
        {
            WritePreviews(() => PreviewTables.Previews.RemoveAll(x => x.Id == preview.Id));
        }

        public long GetSumPreviewSize()
        {
            return Read(() => PreviewTables.Previews.Sum(x => x.FileSize));
        }

        private DBImageStateWrapper AddStateRow(string guid, string name, string data, string hash, bool isOriginal, string cropInfo, long imageOrientation)
        {
            var state = new DBImageStateWrapper
            {
                Id = NextId(),
                Guid = guid,
                Name = name,
                Data = data ?? string.Empty,
                Hash = hash ?? string.Empty,
                IsOriginal = isOriginal,
                CropInfo = cropInfo ?? string.Empty,
                ImageOrientation = imageOrientation
            };
            Tables.States[state.Id] = state;
            return state;
        }

        private IDBImageStateWrapper ReadState(long stateId)
        {
            return Tables.States.TryGetValue(stateId, out var state) ? Clone(state) : null;
        }

        /// <summary>
        /// Replaces the image's states with the stored ones among the given; a current state not
        /// among them is dropped.
        /// </summary>
        private void SetStateRows(long imageId, IEnumerable<IDBImageStateWrapper> states)
        {
            if (!Tables.Images.ContainsKey(imageId))
            {
                return;
            }

            var stateIds = states.Select(x => x.Id).Where(Tables.States.ContainsKey).Distinct().ToList();
            Tables.ImageStates[imageId] = stateIds;
            if (Tables.CurrentStates.TryGetValue(imageId, out var currentId) && !stateIds.Contains(currentId))
            {
                Tables.CurrentStates.Remove(imageId);
            }
        }

        private List<long> GetDanglingStateIds()
        {
            var used = new HashSet<long>(Tables.ImageStates.Values.SelectMany(x => x).Concat(Tables.CurrentStates.Values));
            return Tables.States.Keys.Where(id => !used.Contains(id)).ToList();
        }

        private void RemoveDanglingStateRows()
        {
            foreach (var id in GetDanglingStateIds())
            {
                Tables.States.Remove(id);
                Tables.StateResources.Remove(id);
            }
        }

        private List<long> GetResourceIds(long stateId)
        {
            if (!Tables.StateResources.TryGetValue(stateId, out var resourceIds))
            {
                Tables.StateResources[stateId] = resourceIds = new List<long>();
            }

            return resourceIds;
        }

        /// <summary>
        /// Binds the state to the resource of each path, adding resources that are new.
        /// </summary>
        private bool BindResources(long stateId, IEnumerable<OSPath> paths)
        {
            var resourceIds = GetResourceIds(stateId);
            foreach (var path in paths)
            {
                var resource = Tables.Resources.Values.FirstOrDefault(x => x.Path == path.WinPath);
                if (resource == null)
                {
                    resource = new DBResourceWrapper { Id = NextId(), Path = path.WinPath };
                    Tables.Resources[resource.Id] = resource;
                }

                if (!resourceIds.Contains(resource.Id))
                {
                    resourceIds.Add(resource.Id);
                }
            }

            return true;
        }

        private List<DBResourceWrapper> GetDanglingResourceRows()
        {
            var used = new HashSet<long>(Tables.StateResources.Values.SelectMany(x => x));
            return Tables.Resources.Values.Where(x => !used.Contains(x.Id)).ToList();
        }
    }
}
