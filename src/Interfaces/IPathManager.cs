using System.Threading.Tasks;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Import.DataModels;

namespace Sydalin.DAM.Core.Interfaces
{
    /// <summary>
    /// Maps paths to volumes and path models, backed by a cache.
    /// </summary>
    public interface IPathManager
    {
        /// <summary>
        /// The id used when no other volume applies.
        /// </summary>
        int DefaultVolumeId { get; }
        /// <summary>
        /// Looks up a path model by id.
        /// </summary>
        FolderPathModel GetPathModelById(long pathId);

        /// <summary>
        /// Picks the volume for a new folder from its path and parent.
        /// </summary>
        VolumeModel GetVolumeModelForNewFolder(string folderPath, Sydalin.DAM.Core.Models.Nodes.FolderNodeModel parent);

        /// <summary>
        /// Returns path model form cache. Adds new path to DB if there's no such path in the cache
        /// </summary>
        /// <param name="path">Relative path</param>
        FolderPathModel GetPathModelWithoutFolder(string path);
        
        /// <summary>
        /// Gets path model in an async way. Adds a new path to the DB if there's no such path in the cache.
        /// </summary>
        /// <param name="path">Relative path</param>
        Task<FolderPathModel> GetPathModelWithoutFolderAsync(string path);

        /// <summary>
        /// InitVolumesFromDB and InitPathsFromDB fill the caches from the database.
        /// </summary>
        void InitVolumesFromDB();
        
        void InitPathsFromDB();

        /// <summary>
        /// Finds the volume that holds a path.
        /// </summary>
        VolumeModel GetVolumeModelForPath(string path);
        /// <summary>
        /// Refreshes cached paths from a folder node on the given volume.
        /// </summary>
        void UpdatePathsCache(DBRefFolderNodeWrapper refFolderNodeWrapper, VolumeModel volumeModel);

        /// <summary>
        /// Initializes the manager.
        /// </summary>
        void Init();
    }
}
