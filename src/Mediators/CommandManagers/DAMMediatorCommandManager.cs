/*
 * Creates the per-area mediator command managers of the DAM module and gives each the part of the
 * shared state it needs. The constructor null-checks and stores the injected models, then calls
 * Init. Init builds the image, files, tools, mask, gallery, history, node, attributes, raw/JPG
 * pair and plugins managers. EducationCenterCommandManager holds two lazily created commands, one
 * to stop the current scenario and one to start onboarding.
 */
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Mediators.Base;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Managers.MediatorManagers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Export;

namespace Sydalin.DAM.Core.Mediators.CommandManagers
{
    public class DAMMediatorCommandManager
    {
        #region Private fields

        private readonly MenuModel _menuModel;
        private readonly ExportModel _exportModel;
        private readonly DAMContainer _container;
        private readonly CatalogOperationsManager _catalogOperationsManager;
        private readonly OpenImagesModel _openImagesModel;
        private readonly PrintModel _printModel;
        private readonly IDAMPanelsVisibilityManager _panelsVisibilityManager;
        /// <summary>
        /// The sub-managers are assigned once in Init and not read again in this class. Holding
        /// them ties their lifetime to this manager.
        /// </summary>
        private ImageMediatorCommandManager _imageManager;
        private FilesMediatorCommandManager _filesManager;
        private ToolsMediatorCommandManager _toolsManager;
        private MaskMediatorCommandManager _maskManager;
        private GalleryMediatorCommandManager _galleryManager;
        private HistoryMediatorCommandManager _historyManager;
        private NodeMediatorCommandManager _nodeManager;
        private AttributesMediatorCommandManager _attributesManager;
        private RawJpgPairMediatorCommandManager _rawJpgPairManager;
        private PluginsMediatorCommandManager _pluginsManager;

        #endregion Private fields

        #region Constructor

        public DAMMediatorCommandManager(DAMContainer container, OpenImagesModel openImagesModel, MenuModel menuModel, ExportModel exportModel,
            PrintModel printModel, IDAMPanelsVisibilityManager panelsVisibilityManager, ICropSelector cropSelector)
        {
            _container = container.OrThrowIfNull(nameof(container));
            // Reads through _container, so it must come after the null check above.
            _catalogOperationsManager = _container.CatalogOperationsManager;
            _openImagesModel = openImagesModel.OrThrowIfNull(nameof(openImagesModel));
            _menuModel = menuModel.OrThrowIfNull(nameof(menuModel));
            _exportModel = exportModel.OrThrowIfNull(nameof(exportModel));
            _printModel = printModel.OrThrowIfNull(nameof(printModel));
            _panelsVisibilityManager = panelsVisibilityManager.OrThrowIfNull(nameof(panelsVisibilityManager));

            // Runs last so that every field passed to the sub-managers is already set. The crop
            // selector goes only to the tools manager and is not stored.
            Init(cropSelector);
        }

        #endregion Constructor

        private void Init(ICropSelector cropSelector)
        {
            _imageManager = new ImageMediatorCommandManager(_container, _panelsVisibilityManager);
            _filesManager = new FilesMediatorCommandManager(_container, _catalogOperationsManager, _openImagesModel, _menuModel, _exportModel, _printModel);
            _toolsManager = new ToolsMediatorCommandManager(_container, cropSelector);
            _maskManager = new MaskMediatorCommandManager(_container);
            _galleryManager = new GalleryMediatorCommandManager(_container, _panelsVisibilityManager);
            _historyManager = new HistoryMediatorCommandManager(_container);
            _nodeManager = new NodeMediatorCommandManager(_container, _panelsVisibilityManager);
            // Receives individual managers and the storage from the container rather than the
            // container itself.
            _attributesManager = new AttributesMediatorCommandManager(_container.AttributesManager, _container.LostEditsManger, _container.Storage,
                _panelsVisibilityManager);
            _rawJpgPairManager = new RawJpgPairMediatorCommandManager(_container.RawJpgPairManager);
            _pluginsManager = new PluginsMediatorCommandManager(_exportModel);
        }
    }

    /// <summary>
    /// The first read of a property creates its CommandMediator, and later reads return that same
    /// instance, so a handler attached once stays attached.
    /// </summary>
    public class EducationCenterCommandManager
    {
        private CommandMediator _stopCurrentScenario;
        private CommandMediator _startOnboardingScenario;

        public CommandMediator StopCurrentScenario =>
            _stopCurrentScenario ?? (_stopCurrentScenario = new CommandMediator());

        public CommandMediator StartOnboardingScenario =>
            _startOnboardingScenario ?? (_startOnboardingScenario = new CommandMediator());
    }
}
