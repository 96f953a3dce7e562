/*
 * Provides catalog and application-level file commands as lazily created mediator objects: opening
 * images or catalogs, creating a catalog, catalog history, explorer, plugin manager and
 * preferences. Each property builds its mediator on the first read and returns the cached instance
 * afterwards. The code that wires a handler and the code that triggers the command therefore meet
 * at the same object, as long as both use the same manager. A subclass may replace a mediator
 * through the protected setters, which only affects readers that fetch it afterwards.
 */
#region Usings

using Common.Infrastructure.Enums.Events;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Base;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.Extensions;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Pages.NavigationService.Pages;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Infrastructure.Interfaces.Managers;
using Unity;

#endregion

namespace Sydalin.DAM.Core.Mediators
{
    public class DAMFilesCommandManager
    {
        private CommandMediator _openImages;
        private CommandMediator _openCatalog;
        private CommandMediator _newCatalogWithFolderDialog;

        /// <summary>
        /// The string-typed mediators carry one text argument; nothing here restricts its content,
        /// including null or empty strings.
        /// </summary>
        private ParametricCommandMediator<string> _newCatalog;
        private ParametricCommandMediator<string> _showCatalogNotFoundDialog;

        private CommandMediator _clearCatalogsHistory;
        private CommandMediator _showCatalogInExplorer;
        private CommandMediator _showPluginManager;
        private CommandMediator _showPreferences;

        /// <summary>
        /// Declared apart from the other string mediators but created the same way, through
        /// OpenCatalogFromHistory.
        /// </summary>
        private ParametricCommandMediator<string> _openCatalogFromHistory;


        public CommandMediator OpenCatalog
        {
            get => _openCatalog ?? (_openCatalog = new CommandMediator());
            protected set => _openCatalog = value;
        }

        public ParametricCommandMediator<string> NewCatalog
        {
            // NewCatalog and NewCatalogWithFolderDialog are distinct mediators: this one takes its
            // string from the invoker, while the other declares no argument.
            get => _newCatalog ?? (_newCatalog = new ParametricCommandMediator<string>());
            protected set => _newCatalog = value;
        }

        public CommandMediator NewCatalogWithFolderDialog
        {
            get => _newCatalogWithFolderDialog ?? (_newCatalogWithFolderDialog = new CommandMediator());
            protected set => _newCatalogWithFolderDialog = value;
        }

        public ParametricCommandMediator<string> ShowCatalogNotFoundDialog
        {
            get => _showCatalogNotFoundDialog ?? (_showCatalogNotFoundDialog = new ParametricCommandMediator<string>());
            protected set => _showCatalogNotFoundDialog = value;
        }

        public CommandMediator ClearCatalogsHistory
        {
            get => _clearCatalogsHistory ?? (_clearCatalogsHistory = new CommandMediator());
            protected set => _clearCatalogsHistory = value;
        }

        public CommandMediator ShowCatalogInExplorer
        {
            get => _showCatalogInExplorer ?? (_showCatalogInExplorer = new CommandMediator());
            protected set => _showCatalogInExplorer = value;
        }

        public CommandMediator OpenImages
        {
            get => _openImages ?? (_openImages = new CommandMediator());
            protected set => _openImages = value;
        }

        public CommandMediator ShowPluginManager
        {
            get => _showPluginManager ?? (_showPluginManager = new CommandMediator());
            protected set => _showPluginManager = value;
        }

        public ParametricCommandMediator<string> OpenCatalogFromHistory
        {
            get => _openCatalogFromHistory ?? (_openCatalogFromHistory = new ParametricCommandMediator<string>());
            protected set => _openCatalogFromHistory = value;
        }

        public CommandMediator ShowPreferences
        {
            get => _showPreferences ?? (_showPreferences = new CommandMediator());
            protected set => _showPreferences = value;
        }
    }
}
