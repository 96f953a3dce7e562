/*
 * Wires the shared tools commands (brush, crop, gradient, move, radial, clone-and-stamp, erase,
 * transform) to handlers that switch the editor into that tool. Most execute handlers call
 * Navigate, which asks the NavigationManager singleton to change module; crop goes through the
 * injected ICropSelector instead. Every can-execute check starts from CanNavigateToModule, which
 * reads the current module and the gallery's selected model from the DAM container. Each check
 * then adds tool-specific conditions on the current document, its current layer or the current
 * mode. The container and crop selector are stored before Init, because the handlers use them.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Plugin;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.Managers.MediatorManagers
{
    /// <summary>
    /// Tool  command manager.
    /// </summary>
    internal class ToolsMediatorCommandManager
    {
        private DAMContainer     _container;
        private ICropSelector    _cropSelector;

        /// <summary>
        /// Tools mediator command manager constructor.
        /// </summary>
        public ToolsMediatorCommandManager(DAMContainer container, ICropSelector cropSelector)
        {
            _container     = container;
            _cropSelector  = cropSelector;
            Init();
        }

        private void Init()
        {
            // Delegates are attached to command objects held by the mediator singleton; Init runs
            // once, from the constructor.
            var toolsCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().ToolsCommands; 

            toolsCommands.Brush.ActionExecute                 = BrushExecute;
            toolsCommands.Brush.FunctionCanExecute            = BrushCanExecute;

            toolsCommands.Crop.ActionExecute                  = CropExecute;
            toolsCommands.Crop.FunctionCanExecute             = CropCanExecute;

            toolsCommands.Gradient.ActionExecute              = GradientExecute;
            toolsCommands.Gradient.FunctionCanExecute         = GradientCanExecute;

            toolsCommands.Move.ActionExecute                  = MoveExecute;
            toolsCommands.Move.FunctionCanExecute             = MoveCanExecute;

            toolsCommands.Radial.ActionExecute                = RadialExecute;
            toolsCommands.Radial.FunctionCanExecute           = RadialCanExecute;

            toolsCommands.CloneNStamp.ActionExecute           = CloneNStampExecute;
            toolsCommands.CloneNStamp.FunctionCanExecute      = CloneNStampCanExecute;

            toolsCommands.Erase.ActionExecute                 = EraseExecute;
            toolsCommands.Erase.FunctionCanExecute            = EraseCanExecute;

            toolsCommands.Transform.ActionExecute             = TransformExecute;
            toolsCommands.Transform.FunctionCanExecute        = TransformCanExecute;
        }

        /// <summary>
        /// Get current image document.
        /// </summary>
        /// <returns>Current image document.</returns>
        private IImageDocument GetCurrentDocument()
        {
            return _container.CurrentImageDocument;
        }

        /// <summary>
        /// Navigate to specific tools module. Same as NavigationManager.
        /// </summary>
        /// <param name="target">Navigation target.</param>
        public void Navigate(NavigationToViewEnum target)
        {
            // This method does not call CanNavigateToModule itself, so it switches modules
            // unconditionally.
            NavigationManager.Instance.NavigateToModule(target);
        }

        /// <summary>
        /// Check if it is possible to navigate to module.
        /// </summary>
        /// <param name="target">Navigation target.</param>
        /// <returns>Is possible navigate to module.</returns>
        public bool CanNavigateToModule(NavigationToViewEnum target)
        {
            var mode = GetCurrentMode();
            // The active module is never offered again; for example, Brush is disabled while Brush
            // is already the current module.
            if (mode == target)
            {
                return false;
            }

            var modeCanNavigateToTools = false;
            // A tool can be entered only from the listed editing modules; from any other module
            // the result stays false.
            switch (mode)
            {
                case NavigationToViewEnum.Move:
                case NavigationToViewEnum.Brush:
                case NavigationToViewEnum.Gradient:
                case NavigationToViewEnum.Radial:
                case NavigationToViewEnum.Transform:
                case NavigationToViewEnum.CloneNStamp:
                case NavigationToViewEnum.Erase:
                case NavigationToViewEnum.Effects:
                case NavigationToViewEnum.Crop:
                case NavigationToViewEnum.Resize:
                case NavigationToViewEnum.SydalinAI:

                    // Comparing the nullable result with false makes a missing selected model
                    // count the same as a trashed one, because null == false evaluates to false.
                    modeCanNavigateToTools = _container.GalleryManager.CurrentSelectedModel?.IsTrashed == false;
                    break;

                default:
                    break;
            }

            return modeCanNavigateToTools;
        }

        /// <summary>
        /// Get current mode (navigation target).
        /// </summary>
        /// <returns>Mode.</returns>
        private NavigationToViewEnum GetCurrentMode()
        {
            return NavigationManager.Instance.GetCurrentModule();
        }

        /// <summary>
        /// Check if is is active Erase/Clone and stamp mode.
        /// </summary>
        private bool IsInToolMode()
        {
            var mode = GetCurrentMode();
            // Erase and clone-and-stamp count as tool modes, and being in either one blocks crop,
            // erase and clone-and-stamp.
            return mode == NavigationToViewEnum.Erase || mode == NavigationToViewEnum.CloneNStamp;
        }

        #region Radial

        private void RadialExecute()
        {
            Navigate(NavigationToViewEnum.Radial);
        }

        private bool RadialCanExecute()
        {
            var document = GetCurrentDocument();
            // Short-circuit order matters: the document and its LayersManager are checked for null
            // before CurrentLayer is read. A base current layer disables the tool.
            return CanNavigateToModule(NavigationToViewEnum.Radial) &&
                   document != null && 
                   document.LayersManager != null && 
                   !document.CurrentLayer.IsBaseLayer;
        }

        #endregion Radial

        #region Brush

        private void BrushExecute()
        {
            Navigate(NavigationToViewEnum.Brush);
        }

        private bool BrushCanExecute()
        {
            var document = GetCurrentDocument();
            // This is the same guard as radial, so brushing needs an open document with a non-base
            // current layer.
            return CanNavigateToModule(NavigationToViewEnum.Brush) &&
                    document != null && 
                    document.LayersManager != null && 
                    !document.CurrentLayer.IsBaseLayer;
        }

        #endregion Brush

        #region Crop

        private void CropExecute()
        {
            // Crop is entered through the crop selector rather than through Navigate.
            _cropSelector.GoToCrop();
        }

        private bool CropCanExecute()
        {
            var canExecute = CanNavigateToModule(NavigationToViewEnum.Crop) &&
                             !IsInToolMode();
            // Crop is also disabled whenever PluginHelper.IsPhotoshopPlugin returns true.
            return canExecute && !PluginHelper.Instance.IsPhotoshopPlugin();
        }

        #endregion Crop

        #region Gradient

        private void GradientExecute()
        {
            Navigate(NavigationToViewEnum.Gradient);
        }

        private bool GradientCanExecute()
        {
            var document = GetCurrentDocument();
            // This is the same document and non-base-layer guard as brush and radial.
            return CanNavigateToModule(NavigationToViewEnum.Gradient) &&
                    document != null && 
                    document.LayersManager != null && 
                    !document.CurrentLayer.IsBaseLayer;
        }

        #endregion Gradient

        #region Move

        private void MoveExecute()
        {
            Navigate(NavigationToViewEnum.Move);
        }

        private bool MoveCanExecute()
        {
            // Move needs only the navigation check, so it is offered even on the base layer or
            // with no document.
            return CanNavigateToModule(NavigationToViewEnum.Move);
        }

        #endregion Move

        #region Clone and Stamp

        private void CloneNStampExecute()
        {
            Navigate(NavigationToViewEnum.CloneNStamp);
        }

        private bool CloneNStampCanExecute()
        {
            var currentMode = GetCurrentMode();
            // For example, from Brush with a non-trashed selected model this is true; from Erase
            // or CloneNStamp it is false.
            return CanNavigateToModule(NavigationToViewEnum.CloneNStamp) &&
                    !IsInToolMode() &&
                    currentMode != NavigationToViewEnum.Erase;
        }

        #endregion Clone and Stamp

        #region Erase

        private void EraseExecute()
        {
            Navigate(NavigationToViewEnum.Erase);
        }

        private bool EraseCanExecute()
        {
            // Erase is refused from either tool mode, and therefore also while erase is already
            // active.
            return CanNavigateToModule(NavigationToViewEnum.Erase) &&
                   !IsInToolMode();
        }

        #endregion Erase

        #region Transform

        private void TransformExecute()
        {
            Navigate(NavigationToViewEnum.Transform);
        }

        private bool TransformCanExecute()
        {
            var document = GetCurrentDocument();
            // Transform is allowed with no document, or when the current layer is not an
            // adjustment layer. A null CurrentLayer gives null != ADJUSTMENT, which is true.
            return CanNavigateToModule(NavigationToViewEnum.Transform) &&
                    (document == null ||
                    document.CurrentLayer?.LayerType != LayerTypeEnum.ADJUSTMENT);
        }

        #endregion Transform
    }
}
