/*
 * Connects the file-menu commands to the catalog, image-opening, menu, export and print models
 * that carry them out. The constructor stores each dependency after an OrThrowIfNull check and
 * then calls Init. Init takes the common and DAM command sets from the CommandMediatorContainer
 * singleton and gives each command a handler and an availability check. Every handler forwards to
 * a single model call, so the real behaviour lives in those models. Long-running operations are
 * started without the handler waiting for them.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Mediators;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Export;

namespace Sydalin.DAM.Core.Mediators.CommandManagers
{
    /// <summary>
    /// Its work is done once construction has wired the commands; ExportExecute is its only public
    /// member besides the constructor.
    /// </summary>
    internal class FilesMediatorCommandManager
    {
        /// <summary>
        /// Supplies the catalogs history manager that Init reads, and the current image document.
        /// </summary>
        private readonly DAMContainer _container;
        private readonly CatalogOperationsManager _catalogOperationsManager;
        private readonly OpenImagesModel _openImagesModel;
        private readonly MenuModel _menuModel;
        private readonly ExportModel _exportModel;
        private readonly PrintModel _printModel;

        /// <summary>
        /// Not readonly because Init fills it rather than the constructor itself. It reflects the
        /// container's value at construction time.
        /// </summary>
        private CatalogsHistoryManager _catalogsHistoryManager;

        public FilesMediatorCommandManager(DAMContainer container,
            CatalogOperationsManager catalogOperationsManager,
            OpenImagesModel openImagesModel,
            MenuModel menuModel,
            ExportModel exportModel,
            PrintModel printModel)
        {
            _container = container.OrThrowIfNull(nameof(container));
            _catalogOperationsManager = catalogOperationsManager.OrThrowIfNull(nameof(catalogOperationsManager));
            _openImagesModel = openImagesModel.OrThrowIfNull(nameof(openImagesModel));
            _menuModel = menuModel.OrThrowIfNull(nameof(menuModel));
            _exportModel = exportModel.OrThrowIfNull(nameof(exportModel));
            _printModel = printModel.OrThrowIfNull(nameof(printModel));

            // Init must run after every field is assigned, because it reads _container and the
            // handlers it registers use the other models.
            Init();
        }

        private void Init()
        {
            _catalogsHistoryManager = _container.CatalogsHistoryManager;

            // Export, email, upload and print commands come from the common container; catalog and
            // plugin-manager commands come from the DAM one.
            var filesCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands;
            var damFilesCommands = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>().DamFilesCommands;

            #region Export

            filesCommands.Export.ActionExecute = ExportExecute;
            filesCommands.Export.FunctionCanExecute = ExportCanExecute;

            #endregion

            #region Plugin export

            // Plugin export has its own command but shares _exportModel with the other
            // export-style commands.
            filesCommands.ExportToPlugin.ActionExecute = ExportToPluginExecute;
            filesCommands.ExportToPlugin.FunctionCanExecute = ExportToPluginCanExecute;

            #endregion

            #region Email

            filesCommands.Email.ActionExecute = EmailExecute;
            filesCommands.Email.FunctionCanExecute = EmailCanExecute;

            #endregion

            #region SmugMug

            filesCommands.SmugMug.ActionExecute = SmugMugExecute;
            filesCommands.SmugMug.FunctionCanExecute = SmugMugCanExecute;

            #endregion

            #region FiveHundredPx

            filesCommands.FiveHundredPx.ActionExecute = FiveHundredPxExecute;
            filesCommands.FiveHundredPx.FunctionCanExecute = FiveHundredPxCanExecute;

            #endregion

            #region Print

            filesCommands.Print.ActionExecute = PrintExecute;
            filesCommands.Print.FunctionCanExecute = PrintCanExecute;

            #endregion

            #region New Catalog With

            damFilesCommands.NewCatalogWithFolderDialog.ActionExecute = NewCatalogWithFolderDialogExecute;
            // One check, _openImagesModel.CanOpenImage, gates every catalog command from here
            // through OpenImages, so they are enabled or disabled together.
            damFilesCommands.NewCatalogWithFolderDialog.FunctionCanExecute = OpenImagesCanExecute;

            damFilesCommands.NewCatalog.ActionExecute = NewCatalogExecute;
            damFilesCommands.NewCatalog.FunctionCanExecute = OpenImagesCanExecute;

            #endregion

            #region Open Catalog

            damFilesCommands.OpenCatalog.ActionExecute = OpenCatalogExecute;
            damFilesCommands.OpenCatalog.FunctionCanExecute = OpenImagesCanExecute;

            damFilesCommands.ClearCatalogsHistory.ActionExecute = ClearCatalogsHistoryExecute;
            damFilesCommands.ClearCatalogsHistory.FunctionCanExecute = OpenImagesCanExecute;

            damFilesCommands.ShowCatalogInExplorer.ActionExecute = ShowCatalogInExplorerExecute;
            damFilesCommands.ShowCatalogInExplorer.FunctionCanExecute = OpenImagesCanExecute;

            damFilesCommands.OpenCatalogFromHistory.ActionExecute = OpenCatalogFromHistoryExecute;
            damFilesCommands.OpenCatalogFromHistory.FunctionCanExecute = OpenImagesCanExecute;

            damFilesCommands.OpenImages.ActionExecute = OpenImagesExecute;
            damFilesCommands.OpenImages.FunctionCanExecute = OpenImagesCanExecute;
            #endregion

            #region Plugin Manager

            // The plugin manager is the only command here that is both handled and gated by
            // _menuModel.
            damFilesCommands.ShowPluginManager.ActionExecute = ShowPluginViewExecute;
            damFilesCommands.ShowPluginManager.FunctionCanExecute = ShowPluginManagerCanExecute;

            #endregion
        }

        private bool ShowPluginManagerCanExecute()
        {
            return _menuModel.CanShowPluginManager();
        }

        private void ShowPluginViewExecute()
        {
            _menuModel.ShowPluginManager();
        }

        private void OpenImagesExecute()
        {
            // The task is handed to DontAwait instead of being awaited, so the command returns
            // while images are still opening.
            _openImagesModel.OpenImagesAsync().DontAwait();
        }

        private bool OpenImagesCanExecute()
        {
            return _openImagesModel.CanOpenImage();
        }

        /// <summary>
        /// The catalog path comes in as the command parameter, as it does for NewCatalogExecute.
        /// </summary>
        private void OpenCatalogFromHistoryExecute(string path)
        {
            _catalogOperationsManager.OpenCatalogAsync(path).DontAwait();
        }

        private void ShowCatalogInExplorerExecute()
        {
            _catalogOperationsManager.ShowInExplorer();
        }

        private void NewCatalogExecute(string path)
        {
            _catalogOperationsManager.CreateCatalogAsync(path);
        }

        private void NewCatalogWithFolderDialogExecute()
        {
            _catalogOperationsManager.NewCatalogWithFolderDialogAsync().DontAwait();
        }

        private void OpenCatalogExecute()
        {
            _catalogOperationsManager.OpenCatalogWithDialogAsync().DontAwait();
        }

        private IImageDocument GetCurrentDocument()
        {
            return _container.CurrentImageDocument;
        }

        private void ClearCatalogsHistoryExecute()
        {
            // Uses the history manager captured in Init rather than reading _container again on
            // each call.
            _catalogsHistoryManager.ClearCatalogsHistory();
        }

        #region Email

        private void EmailExecute()
        {
            _exportModel.Email();
        }

        /// <summary>
        /// The flag passed to GetExportCanExecute differs by command: Email and ExportToPlugin pass
        /// false, while Export, SmugMug, FiveHundredPx and Print pass true.
        /// </summary>
        private bool EmailCanExecute()
        {
            return _exportModel.GetExportCanExecute(false);
        }

        #endregion

        #region SmugMug

        private void SmugMugExecute()
        {
            _exportModel.SmugMug();
        }

        private bool SmugMugCanExecute()
        {
            return _exportModel.GetExportCanExecute(true);
        }

        #endregion

        #region FiveHundredPx

        private void FiveHundredPxExecute()
        {
            _exportModel.FiveHundredPxCommand();
        }

        private bool FiveHundredPxCanExecute()
        {
            return _exportModel.GetExportCanExecute(true);
        }

        #endregion

        #region Export

        /// <summary>
        /// Because it is public, code holding this manager can start an export directly as well as
        /// through the command.
        /// </summary>
        public void ExportExecute()
        {
            _exportModel.Export();
        }

        private bool ExportCanExecute()
        {
            return _exportModel.GetExportCanExecute(true);
        }

        #endregion

        #region Plugin export

        private void ExportToPluginExecute()
        {
            _exportModel.ExportToPlugin();
        }

        private bool ExportToPluginCanExecute()
        {
            return _exportModel.GetExportCanExecute(false);
        }

        #endregion

        #region Print

        private void PrintExecute()
        {
            _printModel.PrintExecute();
        }

        /// <summary>
        /// Print is carried out by _printModel, but whether it is enabled is decided by
        /// _exportModel, with the same true flag as Export.
        /// </summary>
        private bool PrintCanExecute()
        {
            return _exportModel.GetExportCanExecute(true);
        }

        #endregion
    }
}
