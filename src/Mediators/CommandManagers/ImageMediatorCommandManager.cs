/*
 * Wires the shared image commands (rotate right and left, flip vertical and horizontal, reset) to
 * handlers. Each handler acts either on the single current image document or, while the
 * ManageImage module is active, on the gallery selection through the adjustment manager. The
 * constructor calls Init, which fetches the ImageCommands set from the CommandMediatorContainer
 * singleton and assigns each command's execute action and can-execute function, replacing any
 * earlier assignment. Handlers read the current module from NavigationManager at call time, so a
 * command switches targets as the user changes modules. The reset action is the exception: it
 * always targets the current document.
 */
using System;
using System.Linq;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.Extensions;

namespace Sydalin.DAM.Core.Mediators.CommandManagers
{
    internal class ImageMediatorCommandManager
    {
        #region Fields

        /// <summary>
        /// Supplies the current image document, node navigator, storage, gallery manager and
        /// adjustment manager; handlers read through it each time they run instead of caching these
        /// values.
        /// </summary>
        private readonly DAMContainer _container;
        /// <summary>
        /// Read only by the gallery can-execute check, which turns gallery flip and rotate off
        /// while the search panel is visible.
        /// </summary>
        private readonly Interfaces.Managers.IDAMPanelsVisibilityManager _panelsVisibilityManager;

        #endregion //Fields


        #region Constructors

        public ImageMediatorCommandManager(
            DAMContainer container,
            Interfaces.Managers.IDAMPanelsVisibilityManager panelsVisibilityManager)
        {
            _container = container;
            _panelsVisibilityManager = panelsVisibilityManager;
            // Init runs after both fields are assigned, because the handlers it registers read
            // them.
            Init();
        }

        #endregion //Constructors


        #region Private methods

        private void Init()
        {
            // This command set comes from the common ICommonCommandMediatorContainer, not the
            // DAM-specific mediator that the other command managers use.
            ImageCommandManager imageCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>()
                .ImageCommands;

            // Both rotate directions share RotateCanExecute, whose single-image path checks
            // GetCanRotateCW for left as well as right rotation.
            imageCommands.RotateRight.ActionExecute = RotateRightExecute;
            imageCommands.RotateRight.FunctionCanExecute = RotateCanExecute;

            imageCommands.RotateLeft.ActionExecute = RotateLeftExecute;
            imageCommands.RotateLeft.FunctionCanExecute = RotateCanExecute;

            imageCommands.FlipVertical.ActionExecute = FlipVerticalExecute;
            imageCommands.FlipVertical.FunctionCanExecute = FlipCanExecute;

            imageCommands.FlipHorizontal.ActionExecute = FlipHorizontalExecute;
            imageCommands.FlipHorizontal.FunctionCanExecute = FlipCanExecute;

            // Reset reuses the flip availability check, so it is enabled exactly when flipping is.
            imageCommands.ResetFlipRotate.ActionExecute = ResetFlipRotateExecute;
            imageCommands.ResetFlipRotate.FunctionCanExecute = FlipCanExecute;
        }


        /// <summary>
        /// Can be null when no image document is open; every caller in this class null-checks the
        /// result before using it.
        /// </summary>
        private IImageDocument GetCurrentDocument()
        {
            return _container.CurrentImageDocument;
        }

        private bool GetCanManipulateImage()
        {
            // Requires that the current node is not Trash and that every multiselected model has
            // its image present. A null storage or selection gives false, but an empty selection
            // gives true, because All over no items is true.
            return !_container.NodeManager.NodeNavigator.IsCurrentNodeTrash
                   && (_container.Storage?.MultiselectedModels?.All(x => x.GetIsImageExist()) ?? false);
        }


        #region Can Execute

        private bool RotateCanExecute()
        {
            // Example: in ManageImage the result depends only on the gallery selection and the
            // search panel; in any other module it needs an open document whose flip/rotate
            // service allows clockwise rotation, plus GetCanManipulateImage.
            return NavigationManager.Instance.GetCurrentModule() == NavigationToViewEnum.ManageImage
                ? FlipRotateGalleryCanExecute()
                : RotateSingleCanExecute();
        }

        private bool RotateSingleCanExecute()
        {
            IImageDocument doc = GetCurrentDocument();

            // Short-circuit order matters: the service is null-checked before GetCanRotateCW is
            // called on it, and the more general manipulation check runs last.
            return doc?.FlipRotateImageService != null
                   && doc.FlipRotateImageService.GetCanRotateCW()
                   && GetCanManipulateImage();
        }


        /// <summary>
        /// Uses the same dispatch as RotateCanExecute; in ManageImage both go through
        /// FlipRotateGalleryCanExecute, so rotate, flip and reset are enabled or disabled together
        /// there.
        /// </summary>
        private bool FlipCanExecute()
        {
            return NavigationManager.Instance.GetCurrentModule() == NavigationToViewEnum.ManageImage
                ? FlipRotateGalleryCanExecute()
                : FlipSingleCanExecute();
        }

        private bool FlipSingleCanExecute()
        {
            IImageDocument doc = GetCurrentDocument();

            return doc?.FlipRotateImageService != null
                   && doc.FlipRotateImageService.GetCanFlip()
                   && GetCanManipulateImage();
        }

        private bool FlipRotateGalleryCanExecute()
        {
            // False while search is visible. Unlike GetCanManipulateImage, it checks IsTrashed on
            // each model rather than whether the current node is Trash. The == true comparison
            // turns a null from the ?. chain into false, while an empty multiselection still gives
            // true.
            return !_panelsVisibilityManager.IsSearchVisible
                   && _container?.GalleryManager.GetMultiselectedImageModels()
                       .All(x => !x.IsTrashed && x.GetIsImageExist()) == true;
        }

        #endregion //Can Execute


        #region Execute

        private void RotateRightExecute()
        {
            // The catch only handles a cancellation thrown synchronously. The gallery handlers are
            // async void and catch a cancellation after their first await themselves.
            try
            {
                // The module is read when the command fires, so the branch follows whatever module
                // is active at that moment rather than when the command was registered.
                if (NavigationManager.Instance.GetCurrentModule() == NavigationToViewEnum.ManageImage)
                {
                    RotateRightGalleryExecute();
                }
                else
                {
                    RotateRightSingleExecute();
                }
            }
            catch (OperationCanceledException)
            {
                // Operation was canceled by user. Do nothing.
            }
        }

        private void RotateRightSingleExecute()
        {
            IImageDocument doc = GetCurrentDocument();
            // The document is passed back to its own service; if either the document or its
            // service is null, nothing happens.
            doc?.FlipRotateImageService?.RotateCW(doc);
        }

        /// <summary>
        /// Async void, so the caller cannot await it. Any exception after the first await is raised
        /// outside the caller's try block, which is why a cancellation is caught here.
        /// </summary>
        private async void RotateRightGalleryExecute()
        {
            try
            {
                // The returned task is awaited, so a cancellation after the first await is raised
                // inside this try block and caught here.
                await _container.AdjustmentManager.ChangeStateRotationAsync(Common.Infrastructure.Enums.FlipRotate.RotateDirection.Right);
            }
            catch (OperationCanceledException)
            {
                // Operation was canceled by user. Do nothing.
            }
        }

        private void RotateLeftExecute()
        {
            try
            {
                if (NavigationManager.Instance.GetCurrentModule() == NavigationToViewEnum.ManageImage)
                {
                    RotateLeftGalleryExecute();
                }
                else
                {
                    RotateLeftSingleExecute();
                }
            }
            catch (OperationCanceledException)
            {
                // Operation was canceled by user. Do nothing.
            }
        }

        private void RotateLeftSingleExecute()
        {
            IImageDocument doc = GetCurrentDocument();
            doc?.FlipRotateImageService?.RotateCCW(doc);
        }

        /// <summary>
        /// Mirrors the right-rotation gallery handler, passing RotateDirection.Left to the same
        /// adjustment manager call.
        /// </summary>
        private async void RotateLeftGalleryExecute()
        {
            try
            {
                await _container.AdjustmentManager.ChangeStateRotationAsync(Common.Infrastructure.Enums.FlipRotate.RotateDirection.Left);
            }
            catch (OperationCanceledException)
            {
                // Operation was canceled by user. Do nothing.
            }
        }

        private void FlipVerticalExecute()
        {
            try
            {
                if (NavigationManager.Instance.GetCurrentModule() == NavigationToViewEnum.ManageImage)
                {
                    FlipVerticalGalleryExecute();
                }
                else
                {
                    FlipVerticalSingleExecute();
                }
            }
            catch (OperationCanceledException)
            {
                // Operation was canceled by user. Do nothing.
            }
        }

        private void FlipHorizontalExecute()
        {
            try
            {
                if (NavigationManager.Instance.GetCurrentModule() == NavigationToViewEnum.ManageImage)
                {
                    FlipHorizontalGalleryExecute();
                }
                else
                {
                    FlipHorizontalSingleExecute();
                }
            }
            catch (OperationCanceledException)
            {
                // Operation was canceled by user. Do nothing.
            }
        }

        /// <summary>
        /// Has no gallery branch: even in ManageImage it resets only the current document, while
        /// its can-execute check follows the gallery rules in that module.
        /// </summary>
        private void ResetFlipRotateExecute()
        {
            try
            {
                ResetFlipRotateSingleExecute();
            }
            catch (OperationCanceledException)
            {
                // Operation was canceled by user. Do nothing.
            }
        }

        /// <summary>
        /// Passes a FlipDirection to the adjustment manager's ChangeStateFlipAsync and awaits it,
        /// so a cancellation is caught here rather than escaping the async void method.
        /// </summary>
        private async void FlipHorizontalGalleryExecute()
        {
            try
            {
                await _container.AdjustmentManager.ChangeStateFlipAsync(Common.Infrastructure.Enums.FlipRotate.FlipDirection.Horizontal);
            }
            catch (OperationCanceledException)
            {
                // Operation was canceled by user. Do nothing.
            }
        }

        private async void FlipVerticalGalleryExecute()
        {
            try
            {
                await _container.AdjustmentManager.ChangeStateFlipAsync(Common.Infrastructure.Enums.FlipRotate.FlipDirection.Vertical);
            }
            catch (OperationCanceledException)
            {
                // Operation was canceled by user. Do nothing.
            }
        }

        /// <summary>
        /// Has its own try/catch in addition to the one in FlipVerticalExecute, so a synchronous
        /// cancellation from FlipVertical is absorbed here first.
        /// </summary>
        private void FlipVerticalSingleExecute()
        {
            try
            {
                IImageDocument doc = GetCurrentDocument();
                doc?.FlipRotateImageService?.FlipVertical(doc);
            }
            catch (OperationCanceledException)
            {
                // Operation was canceled by user. Do nothing.
            }
        }

        private void FlipHorizontalSingleExecute()
        {
            try
            {
                IImageDocument doc = GetCurrentDocument();
                doc?.FlipRotateImageService?.FlipHorizontal(doc);
            }
            catch (OperationCanceledException)
            {
                // Operation was canceled by user. Do nothing.
            }
        }

        /// <summary>
        /// Returns without action when there is no current document or it has no flip/rotate
        /// service, the same as the flip and rotate single-image handlers.
        /// </summary>
        private void ResetFlipRotateSingleExecute()
        {
            try
            {
                IImageDocument doc = GetCurrentDocument();
                doc?.FlipRotateImageService?.ResetFlipRotate(doc);
            }
            catch (OperationCanceledException)
            {
                // Operation was canceled by user. Do nothing.
            }
        }

        #endregion //Execute

        #endregion //Private methods
    }
}
