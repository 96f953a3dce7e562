/*
 * Connects the two plugin commands to an ExportModel. One command lets the user pick a .8bf file
 * from an open-file dialog, the other applies a plugin chosen by title, and both end by starting
 * ExportModel.ApplyPsPluginAsync without awaiting it. The chosen plugin is passed on through
 * PluginManager's LastSelectedExtraPsPluginTitle and LastSelectedExtraPsPluginPath, and one of the
 * two is cleared whenever the other is set. Both commands share the GetExportToPluginCanExecute
 * check.
 */
using System.Windows.Forms;
using Common.Files.Helpers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Mediators;
using Common.Plugin;
using Sydalin.DAM.Core.Models.Export;

namespace Sydalin.DAM.Core.Mediators.CommandManagers
{
    internal class PluginsMediatorCommandManager
    {
        private readonly ExportModel _exportModel;
        public PluginsMediatorCommandManager(ExportModel exportModel)
        {
            _exportModel = exportModel;

            IDAMCommandMediatorContainer damCommandMediatorContainer =
                CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

            damCommandMediatorContainer.PluginsCommands.SelectPsPluginCommand.ActionExecute = SelectPsPluginCommandExecute;
            damCommandMediatorContainer.PluginsCommands.SelectPsPluginCommand.FunctionCanExecute = SelectPsPluginCommandCanExecute;

            damCommandMediatorContainer.PluginsCommands.UsePsPluginCommand.ActionExecute = UsePsPluginCommandExecute;
            damCommandMediatorContainer.PluginsCommands.UsePsPluginCommand.FunctionCanExecute = UsePsPluginCommandCanExecute;

        }

        #region Private methods

        private void SelectPsPluginCommandExecute()
        {
            OpenFileDialog openFileDialog = FileDialogHelper.CreateLoadDialog(ImageFileTypes.GetExtensionFilterForOpenFileDialog(".8bf"));

            // Nothing is recorded or started if the dialog is cancelled.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Clearing the title leaves the file path as the only selection recorded in
                // PluginManager.
                PluginManager.Instance.LastSelectedExtraPsPluginTitle = string.Empty;
                PluginManager.Instance.LastSelectedExtraPsPluginPath = openFileDialog.FileName;
                _exportModel.ApplyPsPluginAsync().DontAwait();
            }
        }

        private void UsePsPluginCommandExecute(string pluginTitle)
        {
            // While an export to a plugin is already scheduled, the stored title and path stay as
            // they are, yet ApplyPsPluginAsync still starts.
            if (!PluginManager.Instance.IsExportToExtraPsPluginScheduled)
            {
                PluginManager.Instance.LastSelectedExtraPsPluginTitle = pluginTitle;
                PluginManager.Instance.LastSelectedExtraPsPluginPath = string.Empty;
            }

            _exportModel.ApplyPsPluginAsync().DontAwait();
        }

        private bool SelectPsPluginCommandCanExecute()
        {
            return _exportModel.GetExportToPluginCanExecute();
        }

        private bool UsePsPluginCommandCanExecute()
        {
            return _exportModel.GetExportToPluginCanExecute();
        }

        #endregion //Private methods

    }
}
