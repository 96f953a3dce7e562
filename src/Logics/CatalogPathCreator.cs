/*
 * Decides which catalog file the application opens and, when needed, creates the folder for a new
 * one. CreateAsync checks three things in order: a debug flag, a folder given to the constructor,
 * and the path remembered in SettingsProvider.DAMSettings.LastCatalogPath. The two branches that
 * need a new catalog go through CreateBasePath. It asks the paths provider for the default file
 * path and creates that file's directory. On any failure it shows an error box and asks the user
 * for another folder through ChooseFolder, repeating until creation succeeds.
 */
using Common.Infrastructure;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Common.Settings.Trace;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using IPathsProvider = Sydalin.DAM.Infrastructure.Interfaces.IDAMPathsProvider;

namespace Sydalin.DAM.Core.Logics
{
    public class CatalogPathCreator : ICatalogPathCreator
    {
        private readonly IPathsProvider _pathsProvider;
        private readonly ICatalogDialog _catalogDialog;
        /// <summary>
        /// Optional folder from the constructor; when non-null it wins over the remembered catalog
        /// path, but not over the debug flag.
        /// </summary>
        private readonly string _catalogDirectoryPath;
        private readonly IDebugSettingsProvider _debugSettingsProvider;

        public CatalogPathCreator(
            IPathsProvider pathsProvider,
            IDebugSettingsProvider debugSettingsProvider,
            ICatalogDialog catalogDialog,
            string catalogDirectoryPath = null)
        {
            _pathsProvider = pathsProvider;
            _catalogDialog = catalogDialog;
            _catalogDirectoryPath = catalogDirectoryPath;
            _debugSettingsProvider = debugSettingsProvider;
        }

        public async Task<string> CreateAsync()
        {
            // With the debug flag set, the not-found dialog is shown labelled "Debug Mode",
            // whatever the stored path holds.
            if (_debugSettingsProvider.GetSettings().GlobalSettings.ShowCatalogNotFoundAlert)
            {
                await _catalogDialog.ShowCatalogNotFoundDialogAsync("Debug Mode").ConfigureAwait(true);
                return SettingsProvider.DAMSettings.LastCatalogPath;
            }
            else if (_catalogDirectoryPath != null)
            {
                return CreateBasePath(_catalogDirectoryPath);
            }
            else
            {
                var localPath = SettingsProvider.DAMSettings.LastCatalogPath;

                // An existing file is used as it is; a non-empty path whose file is gone falls
                // through to the dialog below.
                if (File.Exists(localPath))
                {
                    return localPath;
                }
                else if (string.IsNullOrEmpty(localPath))
                {
                    // No path remembered yet, so a catalog is created in the provider's default
                    // location; folderPath is null here, so CreateBasePath leaves LastCatalogPath
                    // unchanged.
                    return CreateBasePath();
                }
                else
                {
                    await _catalogDialog.ShowCatalogNotFoundDialogAsync(localPath).ConfigureAwait(true);
                    // The setting is read again after the dialog instead of returning localPath,
                    // so the caller gets any value stored while the dialog ran.
                    return SettingsProvider.DAMSettings.LastCatalogPath;
                }
            }
        }

        private string ChooseFolder()
        {
            var folderBrowserDialog = new FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                return folderBrowserDialog.SelectedPath;
            }

            // Cancelling the folder dialog calls ForceExit; the empty return is reached only if
            // that call comes back.
            ApplicationHelper.ForceExit();
            return string.Empty;
        }

        private string CreateBasePath(string folderPath = null)
        {
            // Declared outside the try so the error message can show it; if the paths provider
            // throws first, the message shows an empty folder.
            var basePath = string.Empty;
            try
            {
                var catalogFilePath = _pathsProvider.CreateDefaultDBCatalogFilePath(folderPath);
                basePath = Path.GetDirectoryName(catalogFilePath);

                if (!Directory.Exists(basePath))
                {
                    // Path.GetDirectoryName gives null for a root path; throwing here sends that
                    // case to the catch, so the user picks another folder.
                    Directory.CreateDirectory(basePath ?? throw new InvalidOperationException());
                }

                // Only an explicit folder (constructor argument or user choice) is remembered in
                // LastCatalogPath.
                if (!string.IsNullOrEmpty(folderPath))
                {
                    SettingsProvider.DAMSettings.LastCatalogPath = catalogFilePath;
                }

                return catalogFilePath;
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
                MessageBox.Show("Unable to create Sydalin Catalog in this folder: ".Translate() + Environment.NewLine + basePath + Environment.NewLine + "Please select another location.".Translate(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                var newPath = ChooseFolder();
                // Recursion retries with the chosen folder; each further failure shows the message
                // and the dialog again, until creation succeeds or the dialog is cancelled.
                return CreateBasePath(newPath);
            }
        }
    }
}
