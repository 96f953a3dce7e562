// Stand-in for Common.Infrastructure.Mediators.Abstract (outside framework): working replacement, the command groups the library and the editor bind.
using System.Windows.Media;
using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.Abstract
{
    public abstract class GalleryCommandManager
    {
        public abstract CommandMediator SwitchView { get; }

        public abstract CommandMediator NavigateToSingleImageView { get; }

        public abstract CommandMediator NavigateToGalleryView { get; }

        public abstract CommandMediator NavigateToNextImage { get; }

        public abstract CommandMediator NavigateToPreviousImage { get; }

        public abstract CommandMediator NavigateToUpperImage { get; }

        public abstract CommandMediator NavigateToLowerImage { get; }

        public abstract CommandMediator NavigateToFirstInRowImage { get; }

        public abstract CommandMediator NavigateToLastInRowImage { get; }

        public abstract CommandMediator NavigateToFirstImage { get; }

        public abstract CommandMediator NavigateToLastImage { get; }

        public abstract CommandMediator NavigateToPageUpImage { get; }

        public abstract CommandMediator NavigateToPageDownImage { get; }

        public abstract CommandMediator CopyAdjustment { get; }

        public abstract CommandMediator SyncAdjustment { get; }

        public abstract CommandMediator ResetAdjustment { get; }

        public abstract CommandMediator PasteAdjustment { get; }

        public abstract CommandMediator SelectAll { get; }

        public abstract CommandMediator DeselectAll { get; }
    }

    public abstract class ImageCommandManager
    {
        public abstract CommandMediator RotateRight { get; protected set; }

        public abstract CommandMediator RotateLeft { get; protected set; }

        public abstract CommandMediator FlipHorizontal { get; protected set; }

        public abstract CommandMediator FlipVertical { get; protected set; }

        public abstract CommandMediator ResetFlipRotate { get; protected set; }

        public abstract ParametricCommandMediator<double> FixLensDistortion { get; protected set; }

        public abstract ParametricCommandMediator<double> RemoveChromaticAberration { get; protected set; }

        public abstract ParametricCommandMediator<double> Defringe { get; protected set; }
    }

    /// <summary>
    /// (The spelling of the class name and of HistoharmPanelVisibilityChange is the one src/ overrides.)
    /// </summary>
    public abstract class PanelsVisibiltyCommandManager
    {
        public abstract CommandMediator PanelsVisibilityChange { get; protected set; }

        public abstract CommandMediator PresetsPanelVisibilityChange { get; protected set; }

        public abstract CommandMediator RightPanelVisibilityChange { get; protected set; }

        public abstract CommandMediator LeftPanelVisibilityChange { get; protected set; }

        public abstract CommandMediator ImageAttributesPanelVisibilityChange { get; protected set; }

        public abstract CommandMediator LayersPanelVisibilityChange { get; protected set; }

        public abstract CommandMediator HistoharmPanelVisibilityChange { get; protected set; }

        public abstract CommandMediator ImageInfoVisibilityChange { get; protected set; }

        public abstract CommandMediator InfoPanelVisibilityChange { get; protected set; }

        public abstract CommandMediator LibraryPanelVisibilityChange { get; protected set; }

        public abstract CommandMediator EditPanelVisibilityChange { get; protected set; }

        public abstract CommandMediator FiltersPanelVisibilityChange { get; protected set; }

        public abstract CommandMediator SearchDialogVisibilityChange { get; protected set; }

        public abstract CommandMediator HSLSetHueVisible { get; protected set; }

        public abstract CommandMediator HSLSetSaturationVisible { get; protected set; }

        public abstract CommandMediator HSLSetLuminanceVisible { get; protected set; }

        public abstract ParametricCommandMediator<SolidColorBrush> ChangeBackground { get; protected set; }
    }

    public abstract class ModesCommandManager
    {
        public CommandMediator DecreaseBrushSize { get; } = new CommandMediator();

        public CommandMediator IncreaseBrushSize { get; } = new CommandMediator();

        public CommandMediator DecreaseBrushSizeErase { get; } = new CommandMediator();

        public CommandMediator IncreaseBrushSizeErase { get; } = new CommandMediator();

        public CommandMediator DecreaseBrushSizeDnB { get; } = new CommandMediator();

        public CommandMediator IncreaseBrushSizeDnB { get; } = new CommandMediator();

        public CommandMediator DecreaseBrushSizeCnS { get; } = new CommandMediator();

        public CommandMediator IncreaseBrushSizeCnS { get; } = new CommandMediator();

        public CommandMediator CropAspectRotate { get; } = new CommandMediator();

        public CommandMediator ChangeEraseMode { get; } = new CommandMediator();

        public CommandMediator ChangeDodgeBurnBrushMode { get; } = new CommandMediator();

        public CommandMediator ChangeBrushMode { get; } = new CommandMediator();
    }

    public abstract class HistoryCommandManager
    {
        public CommandMediator Undo { get; } = new CommandMediator();

        public CommandMediator Redo { get; } = new CommandMediator();

        public ParametricCommandMediator<string> HistoryStep { get; } = new ParametricCommandMediator<string>();
    }

    public abstract class BatchCommandManager
    {
    }

    public abstract class ContentCommandManager
    {
    }

    public abstract class LayersCommandManager
    {
    }

    public abstract class PresetsCommandManager
    {
    }
}
