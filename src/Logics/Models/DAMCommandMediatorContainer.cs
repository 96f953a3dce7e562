/*
 * Holds one instance of each command manager and hands them out through two container interfaces.
 * Each property creates its manager on first read with the ?? assignment pattern and returns that
 * same object on every later read. As a result, every caller sharing a container also shares the
 * managers and any state they keep. Several properties expose a base manager type while building a
 * derived DAM or Sydalin class, so callers work through the base type without knowing which
 * subclass they got.
 */
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Sydalin.Core.Logics.Modes;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Mediators.CommandManagers;

namespace Sydalin.DAM.Core.Logics.Models
{
    public class DAMCommandMediatorContainer : 
        ICommonCommandMediatorContainer,
        IDAMCommandMediatorContainer

    {
        /// <summary>
        /// Most fields are typed as the class they are filled with; the mask, gallery, image and
        /// presets fields are base-typed and hold derived instances.
        /// </summary>
        private SydalinBatchCommandManager _batchManager;
        private SydalinContentCommandManager _contentCommands;
        private FilesCommandManager _fileCommands;
        private SydalinHistoryCommandManager _historyCommands;
        private SydalinModesCommandManager _modesCommands;
        private DAMToolsCommandManager _toolsCommands;
        private SydalinLayersCommandManager _layersCommands;
        private MaskCommandManager _maskCommands;
        private ImageCommandManager _imageCommands;
        private GalleryCommandManager _galleryCommandManager;
        private DAMPanelsVisibilityCommandManager _panelsVisibilityCommands;

        private DAMFilesCommandManager _damFilesCommandManager;
        private DAMHistoryCommandManager _damHistoryCommandManager;
        private RawJpgPairCommandManager _rawJpgPairCommandManager;
        private PresetsCommandManager _presetsCommandManager;
        private NodeCommandManager _nodeCommands;
        private AttributesCommandManager _attributesCommands;
        private PluginsCommandManager _pluginsCommands;
        private EducationCenterCommandManager _educationCenterCommands;

        /// <summary>
        /// Unlike the managers, FilesModel is created along with the container and has no setter,
        /// so one model lives as long as the container.
        /// </summary>
        public FilesModel FilesModel { get; } = new FilesModel();

        public BatchCommandManager BatchCommands
        {
            get
            {
                // First read creates and stores the manager; every later read returns the stored
                // one, so state kept in it persists between callers.
                return _batchManager ?? (_batchManager = new SydalinBatchCommandManager());
            }
        }

        public ContentCommandManager ContentCommands
        {
            get
            {
                return _contentCommands ?? (_contentCommands = new SydalinContentCommandManager());
            }
        }

        public FilesCommandManager FilesCommands
        {
            get
            {
                // This builds the plain FilesCommandManager; DamFilesCommands returns a different
                // object, a DAMFilesCommandManager kept in its own field.
                return _fileCommands ?? (_fileCommands = new FilesCommandManager());
            }
        }

        public HistoryCommandManager HistoryCommands
        {
            get
            {
                // HistoryCommands and DamHistoryCommands likewise keep two separate instances: a
                // SydalinHistoryCommandManager here and a DAMHistoryCommandManager below.
                return _historyCommands ?? (_historyCommands = new SydalinHistoryCommandManager());
            }
        }

        public ModesCommandManager ModesCommands
        {
            get
            {
                return _modesCommands ?? (_modesCommands = new SydalinModesCommandManager());
            }
        }

        public ToolsCommandManager ToolsCommands
        {
            get
            {
                // Callers get a DAMToolsCommandManager typed as ToolsCommandManager; the field
                // keeps the concrete type.
                return _toolsCommands ?? (_toolsCommands = new DAMToolsCommandManager());
            }
        }

        public LayersCommandManager LayersCommands
        {
            get { return _layersCommands ?? (_layersCommands = new SydalinLayersCommandManager()); }
        }

        public MaskCommandManager MaskCommands
        {
            get
            {
                // The object is a DAMMaskCommandManager, but both the field and the property are
                // typed MaskCommandManager, so this line is the only place the subclass is chosen.
                return _maskCommands ?? (_maskCommands = new DAMMaskCommandManager());
            }
        }

        public GalleryCommandManager GalleryCommands
        {
            get
            {
                // Same pattern as MaskCommands: a DAMGalleryCommandManager stored and returned as
                // GalleryCommandManager.
                return _galleryCommandManager ?? (_galleryCommandManager = new DAMGalleryCommandManager());
            }
        }

        public ImageCommandManager ImageCommands
        {
            // Same pattern: a DAMImageCommandManager stored and returned as ImageCommandManager.
            get { return _imageCommands ?? (_imageCommands = new DAMImageCommandManager()); }
        }


        public PanelsVisibiltyCommandManager PanelsVisibilityCommands
        {
            // Stored as DAMPanelsVisibilityCommandManager and returned under the base type
            // PanelsVisibiltyCommandManager.
            get { return _panelsVisibilityCommands ?? (_panelsVisibilityCommands = new DAMPanelsVisibilityCommandManager()); }
        }

        public DAMFilesCommandManager DamFilesCommands
        {
            get
            {
                return _damFilesCommandManager ?? (_damFilesCommandManager = new DAMFilesCommandManager());
            }
        }

        public DAMHistoryCommandManager DamHistoryCommands
        {
            get
            {
                return _damHistoryCommandManager ?? (_damHistoryCommandManager = new DAMHistoryCommandManager());
            }
        }

        public RawJpgPairCommandManager RawJpgPairCommands
        {
            get
            {
                return _rawJpgPairCommandManager ?? (_rawJpgPairCommandManager = new RawJpgPairCommandManager());
            }
        }

        public PresetsCommandManager PresetsCommands
        {
            // The object is a SydalinPresetsCommandManager, held and returned as
            // PresetsCommandManager.
            get { return _presetsCommandManager ?? (_presetsCommandManager = new SydalinPresetsCommandManager()); }
        }

        public NodeCommandManager NodeCommands
        {
            get { return _nodeCommands ?? (_nodeCommands = new NodeCommandManager()); }
        }

        public AttributesCommandManager AttributesCommands
        {
            get { return _attributesCommands ?? (_attributesCommands = new AttributesCommandManager()); }
        }

        public PluginsCommandManager PluginsCommands
        {
            get { return _pluginsCommands ?? (_pluginsCommands = new PluginsCommandManager()); }
        }

        public EducationCenterCommandManager EducationCenterCommands
        {
            get { return _educationCenterCommands ?? (_educationCenterCommands = new EducationCenterCommandManager()); }
        }
    }
}
