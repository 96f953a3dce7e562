using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Common.Core.Helpers;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Infrastructure.Interfaces;

namespace Sydalin.DAM.Core.Managers
{
    /// <summary>
    /// Opens, creates and switches catalogs. A switch announces its start through the DAM
    /// controller, and DBManager.ChangeCatalog announces the catalog that ended up open.
    /// </summary>
    public class CatalogOperationsManager
    {
        private readonly IDBManager _dbManager;
        private readonly DAMController _damController;
        private readonly IDAMPathsProvider _pathsProvider;

        public CatalogOperationsManager(IDBManager dbManager, DAMController damController, IDAMPathsProvider pathsProvider)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _damController = damController.OrThrowIfNull(nameof(damController));
            _pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
        }

        /// <summary>
        /// Opens an existing catalog file. A missing file (for example an old entry of the recent
        /// catalogs) is ignored rather than created.
        /// </summary>
        public Task OpenCatalogAsync(string catalogFilePath)
        {
            if (!File.Exists(catalogFilePath))
            {
                Log.Warning("Catalog file not found: " + catalogFilePath);
                return Task.CompletedTask;
            }

            return ChangeCatalogAsync(catalogFilePath);
        }

        /// <summary>
        /// Creates a new catalog in the folder and opens it. A folder that cannot be written to is
        /// ignored.
        /// </summary>
        public Task CreateCatalogAsync(string folderPath)
        {
            if (!CatalogHelper.CanCreateNewCatalog(folderPath))
            {
                return Task.CompletedTask;
            }

            var catalogFilePath = _pathsProvider.CreateDefaultDBCatalogFilePath(folderPath);
            return ChangeCatalogAsync(catalogFilePath);
        }

        public Task NewCatalogWithFolderDialogAsync()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.Description = "Select a folder for the new catalog".Translate();
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return CreateCatalogAsync(dialog.SelectedPath);
                }
            }

            return Task.CompletedTask;
        }

        public Task OpenCatalogWithDialogAsync()
        {
            using (var dialog = new OpenFileDialog())
            {
                var extension = _pathsProvider.DefaultDbExtension;
                dialog.Filter = "Catalog".Translate() + " (*" + extension + ")|*" + extension;
                dialog.CheckFileExists = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return OpenCatalogAsync(dialog.FileName);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Switches to the catalog file off the calling thread, because the change handlers wait
        /// for the new catalog's nodes to load. The current catalog is left as it is.
        /// </summary>
        private Task ChangeCatalogAsync(string catalogFilePath)
        {
            if (catalogFilePath == _pathsProvider.CatalogPathsProvider.CurrentCatalogFilePath)
            {
                return Task.CompletedTask;
            }

            return Task.Run(() =>
            {
                _damController.CatalogChangingStartedInvoke();
                var previewFilePath = PreviewNameGenerator.GetPreviewDbFilePath(catalogFilePath);
                var result = _dbManager.ChangeCatalog(catalogFilePath, previewFilePath);
                if (!result.IsCatalogOpened)
                {
                    Log.Warning("Catalog was not opened: " + catalogFilePath);
                }
            });
        }

        public void ShowInExplorer()
        {
            CommonHelper.ShowInExplorer(_pathsProvider.CatalogPathsProvider.CurrentCatalogFilePath);
        }
    }
}
