/*
 * Checks whether a folder can hold a new catalog, and hands catalog loading to a path creator; the
 * constants hold subfolder names.
 */
using Common.Core.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Storages;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Sydalin.DAM.Core.Helpers
{
    public class CatalogHelper
    {
        public const string DAMCacheFolderName = "PreviewCache";
        public const string BackupFolderName = "Backups";

        /// <summary>
        /// Creates the folder when it is missing, then requires it to be writable; any exception
        /// thrown by either step is logged as a warning and yields false instead of propagating.
        /// </summary>
        public static bool CanCreateNewCatalog(string path)
        {
            var result = false;
            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                FileOperationsHelper.CheckFolderIsWritable(path, true);

                result = true;
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
            }

            return result;
        }

        public Task<string> LoadCatalogAsync(ICatalogPathCreator pathCreator)
        {
            return pathCreator.CreateAsync();
        }
    }
}
