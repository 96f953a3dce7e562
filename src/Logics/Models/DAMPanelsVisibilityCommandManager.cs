/*
 * Supplies the panel and view visibility commands required by PanelsVisibiltyCommandManager, plus
 * a parametric command that carries a SolidColorBrush for the background. Each property creates
 * its mediator lazily on first read and returns that same instance until a derived class replaces
 * it through the protected setter. The class has no access modifier, so it is internal to its
 * assembly.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;
using System.Windows.Media;

namespace Sydalin.DAM.Core.Logics.Models
{
    class DAMPanelsVisibilityCommandManager : PanelsVisibiltyCommandManager
    {
        /// <summary>
        /// There is one backing field per property; each stays null until its getter first runs, so
        /// unused commands are never allocated.
        /// </summary>
        private CommandMediator _panelsVisibility;
        private CommandMediator _presetsVisibility;
        private CommandMediator _rightPanelVisibility;
        private CommandMediator _leftPanelVisibility;
        private CommandMediator _imageAttributesPanelVisibility;
        private CommandMediator _layersPanelVisibility;
        private CommandMediator _histogramPanelVisibility;
        private CommandMediator _imageinfoVisibility;
        private CommandMediator _infoPanelVisibilityChange;
        private CommandMediator _libraryPanelVisibilityChange;
        private CommandMediator _editPanelVisibilityChange;
        private CommandMediator _filtersPanelVisibilityChange;
        private CommandMediator _searchDialogVisibilityChange;
        /// <summary>
        /// The three HSL fields back separate commands named for hue, saturation and luminance,
        /// each with its own mediator.
        /// </summary>
        private CommandMediator _hslSetHueVisible;
        private CommandMediator _hslSetSaturationVisible;
        private CommandMediator _hslSetLuminanceVisible;
        /// <summary>
        /// This is the only parametric command here: its mediator is typed for a SolidColorBrush
        /// argument, unlike the plain CommandMediator of the rest.
        /// </summary>
        private ParametricCommandMediator<SolidColorBrush> _changeBackground;

        /// <summary>
        /// Reading a property always yields a non-null mediator: ??= allocates one whenever the
        /// field is null, including after the setter stored null, and that new instance differs
        /// from any handed out earlier.
        /// </summary>
        public override CommandMediator PanelsVisibilityChange { get =>_panelsVisibility ??= new CommandMediator(); protected set => _panelsVisibility = value; }
        public override CommandMediator PresetsPanelVisibilityChange { get =>_presetsVisibility ??= new CommandMediator(); protected set => _presetsVisibility = value; }
        public override CommandMediator RightPanelVisibilityChange { get =>_rightPanelVisibility ??= new CommandMediator(); protected set => _rightPanelVisibility = value; }
        public override CommandMediator LeftPanelVisibilityChange { get =>_leftPanelVisibility ??= new CommandMediator(); protected set => _leftPanelVisibility = value; }
        public override CommandMediator ImageAttributesPanelVisibilityChange { get =>_imageAttributesPanelVisibility ??= new CommandMediator(); protected set => _imageAttributesPanelVisibility = value; }
        public override CommandMediator LayersPanelVisibilityChange { get =>_layersPanelVisibility ??= new CommandMediator(); protected set => _layersPanelVisibility = value; }
        /// <summary>
        /// HistoharmPanelVisibilityChange is backed by _histogramPanelVisibility.
        /// </summary>
        public override CommandMediator HistoharmPanelVisibilityChange { get =>_histogramPanelVisibility ??= new CommandMediator(); protected set => _histogramPanelVisibility = value; }
        public override CommandMediator ImageInfoVisibilityChange { get =>_imageinfoVisibility ??= new CommandMediator(); protected set => _imageinfoVisibility = value; }
        public override CommandMediator InfoPanelVisibilityChange { get =>_infoPanelVisibilityChange ??= new CommandMediator(); protected set => _infoPanelVisibilityChange = value; }
        public override CommandMediator LibraryPanelVisibilityChange { get =>_libraryPanelVisibilityChange ??= new CommandMediator(); protected set => _libraryPanelVisibilityChange = value; }
        public override CommandMediator EditPanelVisibilityChange { get =>_editPanelVisibilityChange ??= new CommandMediator(); protected set => _editPanelVisibilityChange = value; }
        public override CommandMediator FiltersPanelVisibilityChange { get =>_filtersPanelVisibilityChange ??= new CommandMediator(); protected set => _filtersPanelVisibilityChange = value; }
        public override CommandMediator SearchDialogVisibilityChange { get =>_searchDialogVisibilityChange ??= new CommandMediator(); protected set => _searchDialogVisibilityChange = value; }
        public override CommandMediator HSLSetHueVisible { get =>_hslSetHueVisible ??= new CommandMediator(); protected set => _hslSetHueVisible = value; }
        public override CommandMediator HSLSetSaturationVisible { get =>_hslSetSaturationVisible ??= new CommandMediator(); protected set => _hslSetSaturationVisible = value; }
        public override CommandMediator HSLSetLuminanceVisible { get =>_hslSetLuminanceVisible ??= new CommandMediator(); protected set => _hslSetLuminanceVisible = value; }
        /// <summary>
        /// ChangeBackground follows the same lazy pattern with the generic mediator type, so the
        /// field and the constructed type must share the SolidColorBrush argument.
        /// </summary>
        public override ParametricCommandMediator<SolidColorBrush> ChangeBackground { get =>_changeBackground ??= new ParametricCommandMediator<SolidColorBrush>(); protected set => _changeBackground = value; }
    }
}
