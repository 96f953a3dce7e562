// Stand-in for Common.Infrastructure.Enums (outside framework): working replacement, enums as src/ uses them.
namespace Common.Infrastructure.Enums
{
    public enum NavigationToViewEnum
    {
        Gallery,
        NavigatedToGallery,
        NavigatedToSingleImage,
        Catalog,
        CatalogEdit,
        CatalogSingle,
        Organizer,
        Manage,
        ManageImage,
        EditTagsView,
        ViewInDAM,
        ImageViewer,
        ImageEditor2,
        Develop,
        Develop_Worksapce,
        Edit,
        Edit_Plugin,
        Effects,
        HDR,
        Resize,
        SydalinAI,
        Crop,
        Brush,
        BrushDodgeAndBurn,
        BrushErase,
        Erase,
        CloneAndStamp,
        CloneNStamp,
        Gradient,
        Radial,
        Move,
        Transform,
        Login,
        EmailActivation,
        PasswordRestore,
        // Names the panels manager uses for the same modules.
        VIEW_CATALOG = Catalog,
        VIEW_GALLERY = Gallery
    }

    public enum NavigationToViewRightPanelEnum
    {
        None,
        Library,
        LIBRARY,
        Develop,
        EDITPANEL,
        INFOPANEL,
        Filter,
        ImportPanel,
        PhotoPanel,
        RelightPanel
    }

    /// <summary>
    /// Task priority: a higher priority has a lower value, so sorting by value puts it first.
    /// </summary>
    public enum PriorityEnum
    {
        Top = 0,
        Highest = 1,
        VERY_HIGH = 2,
        High = 3,
        Medium = 4,
        Low = 5,
        Lowest = 6
    }

    /// <summary>
    /// Order of tasks inside one priority: a higher sub-priority has a lower value.
    /// </summary>
    public enum SubPriorityEnum
    {
        Highest = 0,
        VERY_HIGH_4 = 4,
        VeryHigh = 100,
        FairlyHigh = 200,
        VeryHigh400 = 400,
        Middle = 500,
        Medium = 500,
        Normal = 500,
        ImageExvUpdate = 550,
        Minimal600 = 600,
        Miniatures = 650,
        Low = 700,
        QueryBackgroundTask = 800,
        BackgroundOperation = 900,
        Lowest = 1000
    }

    public enum ViewModesEnum
    {
        Gallery,
        Grid,
        Filmstrip,
        FullView,
        ZuiView
    }

    public enum DocumentErrorsEnum
    {
        Ok = 0,
        NoError = 0,
        OpenDocumentError
    }

    public enum ExportResultEnum
    {
        Ok,
        Normal
    }

    public enum FilterType
    {
    }

    public enum LayerTypeEnum
    {
        ADJUSTMENT
    }

    public enum PermissionEnum
    {
        RightPanel,
        VisibleLeftPanel,
        RawHardwareSpecific
    }

    public enum DocumentFormatEnum
    {
        Jpg
    }

    public enum PluginInteractionTypeEnum
    {
        Catalog,
        RawFile
    }
}
