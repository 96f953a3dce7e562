using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Exceptions;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.Interfaces;

namespace Sydalin.DAM.Core.Managers
{
    /// <summary>
    /// Keeps preview files under the catalog's PreviewCache folder, one record per file in the
    /// preview database. When the files together grow past the configured size, the least
    /// recently used ones are deleted.
    /// </summary>
    public class PreviewDiskCacheManager : IPreviewDiskCacheManager
    {
        private const string CleanOldPreviewsKey = "PreviewDiskCacheManager.CleanOldPreviews";

        /// <summary>
        /// How many of the oldest records are read per removal pass.
        /// </summary>
        private const int RemovePreviewsCount = 100;

        private readonly IDBManager _dbManager;
        private readonly ITaskManager _taskManager;
        private readonly IDAMSettings _settings;
        private readonly IDAMCatalogPathsProvider _catalogPathsProvider;
        private readonly PreviewContext _previewContext;

        public PreviewDiskCacheManager(IDBManager dbManager, ITaskManager taskManager, IDAMSettings settings,
            IDAMCatalogPathsProvider catalogPathsProvider, PreviewContext previewContext)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _taskManager = taskManager.OrThrowIfNull(nameof(taskManager));
            _settings = settings.OrThrowIfNull(nameof(settings));
            _catalogPathsProvider = catalogPathsProvider.OrThrowIfNull(nameof(catalogPathsProvider));
            _previewContext = previewContext.OrThrowIfNull(nameof(previewContext));
        }

        /// <summary>
        /// The bytes are taken now, because the preview may be disposed before the queued write
        /// runs; the file and then its record are written at the given priority.
        /// </summary>
        public void AddImage(IPreviewImage preview, string path, string previewId, string imageGuid, PreviewSizeEnum previewSize, PriorityEnum priority)
        {
            var bytes = preview?.GetBytes();
            if (bytes == null || bytes.Length == 0)
            {
                return;
            }

            _taskManager.Schedule(() =>
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, bytes);
                    _dbManager.AddPreview(path, previewId, imageGuid, _previewContext.GetPreviewSize(previewSize), (int)previewSize, bytes.Length);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Log.Warning(ex);
                }
            }, priority, SubPriorityEnum.Normal);
        }

        public async Task CleanAllPreviewsIfSecondaryDBIsEmpty()
        {
            if (!await _dbManager.GetIsSecondaryDBEmptyAsync().ConfigureAwait(false)
                || !_catalogPathsProvider.TryGetCurrentCatalogFolderPath(out var catalogFolderPath))
            {
                return;
            }

            // Preview files sit in two levels of sub-folders; the preview database file beside
            // them is kept.
            var previewFolder = new DirectoryInfo(Path.Combine(catalogFolderPath, Helpers.CatalogHelper.DAMCacheFolderName));
            if (previewFolder.Exists)
            {
                foreach (var directory in previewFolder.GetDirectories())
                {
                    try
                    {
                        directory.Delete(true);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        Log.Warning(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Queued once at a time at the lowest priority: a request made while one is waiting
        /// replaces it.
        /// </summary>
        public void CleanOldPreviews()
        {
            _taskManager.Schedule(CleanOldPreviewsKey, RemoveOldPreviews, PriorityEnum.Lowest, SubPriorityEnum.Lowest);
        }

        public Task<byte[]> GetPreviewFromDiskCacheAsync(string path, string previewId)
        {
            return Task.Run(() =>
            {
                byte[] bytes = null;
                try
                {
                    if (File.Exists(path))
                    {
                        bytes = File.ReadAllBytes(path);
                        // A preview read from disk counts as used, so it is kept longest.
                        UpdateDatePreviewInDB(previewId);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Log.Warning(ex);
                }

                return bytes;
            });
        }

        public void UpdateDatePreviewInDB(string previewId)
        {
            try
            {
                _dbManager.UpdatePreviewDate(previewId);
            }
            catch (Exception ex)
            {
                Log.Warning(new UpdatePreviewDateException(ex));
            }
        }

        /// <summary>
        /// Deletes the oldest previews, files and records, until the total is within
        /// SumPreviewSizeMb. An unknown total (-1) removes nothing.
        /// </summary>
        private void RemoveOldPreviews()
        {
            try
            {
                var maxSize = _settings.SumPreviewSizeMb * 1024L * 1024L;
                var size = _dbManager.GetAllPreviewsSize();
                while (size > maxSize)
                {
                    var oldestPreviews = _dbManager.GetOldestPreview(RemovePreviewsCount);
                    if (oldestPreviews == null || !oldestPreviews.Any())
                    {
                        break;
                    }

                    foreach (var preview in oldestPreviews)
                    {
                        if (File.Exists(preview.Path))
                        {
                            File.Delete(preview.Path);
                        }

                        _dbManager.RemovePreview(preview);
                        size -= preview.FileSize;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning(new RemovePreviewsException(ex));
            }
        }
    }
}
