/*
 * Registers handlers and availability checks on the DAM gallery commands for moving through
 * images, selecting all or none, and copying, pasting, syncing or resetting adjustments. The
 * constructor captures the container, node manager and panels-visibility manager, creates one
 * CancellationTokenSource, and then calls Init. Init reads the adjustment manager and the mediator
 * container and wires every command. Navigation depends on the module NavigationManager reports.
 * In Catalog and CatalogEdit, up and down fall back to previous and next, while row, first/last
 * and page moves do nothing. All adjustment commands share the preconditions in
 * AdjustmentCommandCanExecute.
 */
using System;
using System.Threading;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Web.Helpers;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Mediators.CommandManagers
{
    internal class GalleryMediatorCommandManager
    {
        private readonly DAMContainer _container;

        /// <summary>
        /// Both are set in Init rather than the constructor, which is why they are not readonly.
        /// Every handler and check reads them after construction.
        /// </summary>
        private IDAMCommandMediatorContainer _damMediatorContainer;
        private IAdjustmentManager _adjustmentManager;

        private readonly INodeManager _nodeManager;
        private readonly IDAMPanelsVisibilityManager _panelsVisibilityManager;

        /// <summary>
        /// A single source is created per manager. Its token is passed to sync, reset and paste, so
        /// cancelling it would reach all three together.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        
        /// <summary>
        /// Re-read from _container.Storage on each access instead of being cached.
        /// AdjustmentCommandCanExecute tests it for null before anything dereferences it.
        /// </summary>
        private IDAMImageModel SelectedModel => _container.Storage.SelectedModel;

        public GalleryMediatorCommandManager(DAMContainer container, IDAMPanelsVisibilityManager panelsVisibilityManager)
        {
            _container = container.OrThrowIfNull(nameof(container));
            // NodeManager is taken from the container and checked here, unlike the adjustment
            // manager, which Init reads without a check.
            _nodeManager = container.NodeManager.OrThrowIfNull(nameof(container.NodeManager));
            _panelsVisibilityManager = panelsVisibilityManager.OrThrowIfNull(nameof(panelsVisibilityManager));

            _cancellationTokenSource = new CancellationTokenSource();

            // Init must follow the field assignments, since the checks it registers use
            // _container, _nodeManager and _panelsVisibilityManager.
            Init();
        }

        private void Init()
        {
            _adjustmentManager = _container.AdjustmentManager;

            _damMediatorContainer = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

            #region Action Execution

            _damMediatorContainer.GalleryCommands.NavigateToNextImage.ActionExecute = NavigateToNextImageExecute;
            _damMediatorContainer.GalleryCommands.NavigateToPreviousImage.ActionExecute = NavigateToPreviousImageExecute;
            _damMediatorContainer.GalleryCommands.NavigateToLowerImage.ActionExecute = NavigateToLowerImageExecute;
            _damMediatorContainer.GalleryCommands.NavigateToUpperImage.ActionExecute = NavigateToUpperImageExecute;

            _damMediatorContainer.GalleryCommands.NavigateToFirstInRowImage.ActionExecute = NavigateToFirstInRowImageExecute;
            _damMediatorContainer.GalleryCommands.NavigateToLastInRowImage.ActionExecute = NavigateToLastInRowImageExecute;

            _damMediatorContainer.GalleryCommands.NavigateToFirstImage.ActionExecute = NavigateToFirstImageExecute;
            _damMediatorContainer.GalleryCommands.NavigateToLastImage.ActionExecute = NavigateToLastImageExecute;

            _damMediatorContainer.GalleryCommands.NavigateToPageUpImage.ActionExecute = NavigateToPageUpImageExecute;
            _damMediatorContainer.GalleryCommands.NavigateToPageDownImage.ActionExecute = NavigateToPageDownImageExecute;

            _damMediatorContainer.GalleryCommands.PasteAdjustment.ActionExecute = PasteAdjustmentExecute;
            _damMediatorContainer.GalleryCommands.CopyAdjustment.ActionExecute = CopyAdjustmentExecute;
            _damMediatorContainer.GalleryCommands.ResetAdjustment.ActionExecute = ResetAdjustmentExecute;
            _damMediatorContainer.GalleryCommands.SyncAdjustment.ActionExecute = SyncAdjustmentsExecute;

            _damMediatorContainer.GalleryCommands.SelectAll.ActionExecute = SelectAllExecute;
            _damMediatorContainer.GalleryCommands.DeselectAll.ActionExecute = DeselectAllExecute;

            #endregion Action Execution

            #region FunctionCanExecute

            // All ten navigation commands, plus SelectAll and DeselectAll below, share
            // CanNavigateToImage. They are therefore enabled only under the same module,
            // search-panel and non-empty-gallery conditions.
            _damMediatorContainer.GalleryCommands.NavigateToPreviousImage.FunctionCanExecute = CanNavigateToImage;
            _damMediatorContainer.GalleryCommands.NavigateToNextImage.FunctionCanExecute = CanNavigateToImage;
            _damMediatorContainer.GalleryCommands.NavigateToLowerImage.FunctionCanExecute = CanNavigateToImage;
            _damMediatorContainer.GalleryCommands.NavigateToUpperImage.FunctionCanExecute = CanNavigateToImage;

            _damMediatorContainer.GalleryCommands.NavigateToFirstInRowImage.FunctionCanExecute = CanNavigateToImage;
            _damMediatorContainer.GalleryCommands.NavigateToLastInRowImage.FunctionCanExecute = CanNavigateToImage;

            _damMediatorContainer.GalleryCommands.NavigateToFirstImage.FunctionCanExecute = CanNavigateToImage;
            _damMediatorContainer.GalleryCommands.NavigateToLastImage.FunctionCanExecute = CanNavigateToImage;

            _damMediatorContainer.GalleryCommands.NavigateToPageUpImage.FunctionCanExecute = CanNavigateToImage;
            _damMediatorContainer.GalleryCommands.NavigateToPageDownImage.FunctionCanExecute = CanNavigateToImage;

            _damMediatorContainer.GalleryCommands.PasteAdjustment.FunctionCanExecute = PasteAdjustmentCanExecute;
            // CopyAdjustment uses the base adjustment check alone. Paste, reset and sync each put
            // a manager-specific test in front of it.
            _damMediatorContainer.GalleryCommands.CopyAdjustment.FunctionCanExecute = AdjustmentCommandCanExecute;
            _damMediatorContainer.GalleryCommands.ResetAdjustment.FunctionCanExecute = ResetAdjustmentCanExecute;
            _damMediatorContainer.GalleryCommands.SyncAdjustment.FunctionCanExecute = SyncAdjustmentCanExecute;

            _damMediatorContainer.GalleryCommands.SelectAll.FunctionCanExecute = CanNavigateToImage;
            _damMediatorContainer.GalleryCommands.DeselectAll.FunctionCanExecute = CanNavigateToImage;
            #endregion
        }

        private bool ResetAdjustmentCanExecute()
        {
            // AdjustmentCommandCanExecute must come before IsOriginalState. It returns false when
            // SelectedModel is null, and && then stops before SelectedModel is dereferenced. Reset
            // is also refused while the selected model is still in its original state.
            return _adjustmentManager.CanResetAdjustment() && AdjustmentCommandCanExecute() && !SelectedModel.IsOriginalState;
        }

        private bool SyncAdjustmentCanExecute()
        {
            return _adjustmentManager.CanSyncAdjustment() && AdjustmentCommandCanExecute();
        }

        private bool PasteAdjustmentCanExecute()
        {
            return _adjustmentManager.CanPasteAdjustment() && AdjustmentCommandCanExecute();
        }

        private void SyncAdjustmentsExecute()
        {
            try
            {
                _adjustmentManager.SyncAdjustmentsAsync(_cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void ResetAdjustmentExecute()
        {
            try
            {
                _adjustmentManager.ResetAdjustmentAsync(_cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Copy runs synchronously and takes no token, unlike paste, reset and sync.
        /// </summary>
        private void CopyAdjustmentExecute()
        {
            _adjustmentManager.CopyAdjustmentFromSelectedImage();
        }
        
        private void PasteAdjustmentExecute()
        {
            try
            {
                _adjustmentManager.PasteAdjustmentAsync(_cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private bool AdjustmentCommandCanExecute()
        {
            // Order matters: the SelectedModel null test comes before GetIsImageExist, so a
            // missing selection gives false without calling anything on null. The command is also
            // refused while the search panel is visible, when NodeNavigator reports
            // IsCurrentNodeTrash, or when NavigationManager reports crop mode.
            return !_panelsVisibilityManager.IsSearchVisible && SelectedModel != null && !_nodeManager.NodeNavigator.IsCurrentNodeTrash && SelectedModel.GetIsImageExist() && NavigationManager.Instance.IsNotCropMode();
        }

        private NavigationToViewEnum GetCurrentModule()
        {
            return NavigationManager.Instance.GetCurrentModule();
        }

        private void NavigateToPreviousImageExecute()
        {
            _container.GalleryManager.SelectPreviousImage();
        }

        private void NavigateToNextImageExecute()
        {
            _container.GalleryManager.SelectNextImage();
        }

        /// <summary>
        /// Example: in the Catalog module the Up command selects the previous image, while in Edit
        /// it calls SelectUpperImage.
        /// </summary>
        private void NavigateToUpperImageExecute()
        {
            if (IsCurrentlyInStripe())
            {
                _container.GalleryManager.SelectPreviousImage();
            }
            else
            {
                _container.GalleryManager.SelectUpperImage();
            }
        }

        /// <summary>
        /// Mirrors NavigateToUpperImageExecute: Catalog and CatalogEdit select the next image, and
        /// other modules select the lower one.
        /// </summary>
        private void NavigateToLowerImageExecute()
        {
            if (IsCurrentlyInStripe())
            {
                _container.GalleryManager.SelectNextImage();
            }
            else
            {
                _container.GalleryManager.SelectLowerImage();
            }
        }

        /// <summary>
        /// In Catalog and CatalogEdit this move does nothing, and so do the first/last image and
        /// page moves below. Of the modules CanNavigateToImage allows, only Edit lets them reach
        /// GalleryManager.
        /// </summary>
        private void NavigateToFirstInRowImageExecute()
        {
            if (!IsCurrentlyInStripe())
            {
                _container.GalleryManager.SelectFirstInRowImage();
            }
        }

        private void NavigateToLastInRowImageExecute()
        {
            if (!IsCurrentlyInStripe())
            {
               _container.GalleryManager.SelectLastInRowImage();
            }
        }

        private void NavigateToFirstImageExecute()
        {
            if (!IsCurrentlyInStripe())
            {
                _container.GalleryManager.SelectFirstImage();
            }
        }

        private void NavigateToLastImageExecute()
        {
            if (!IsCurrentlyInStripe())
            {
                _container.GalleryManager.SelectLastImage();
            }
        }

        private void NavigateToPageUpImageExecute()
        {
            if (!IsCurrentlyInStripe())
            {
                _container.GalleryManager.SelectPageUpImage();
            }
        }

        private void NavigateToPageDownImageExecute()
        {
            if (!IsCurrentlyInStripe())
            {
                _container.GalleryManager.SelectPageDownImage();
            }
        }

        /// <summary>
        /// Shares the navigation gate, so selecting all is unavailable while search is visible or
        /// the gallery is empty.
        /// </summary>
        private void SelectAllExecute()
        {
            _container.GalleryManager.SelectAllImages();
        }

        private void DeselectAllExecute()
        {
            _container.GalleryManager.DeselectAllImages();
        }

        /// <summary>
        /// True only in Catalog, CatalogEdit or Edit, with the search panel hidden and
        /// GalleryImages non-empty. For example, an empty gallery in Edit disables every navigation
        /// and selection command.
        /// </summary>
        private bool CanNavigateToImage()
        {
            var currentModule = GetCurrentModule();
            return (currentModule == NavigationToViewEnum.Catalog ||
                    currentModule == NavigationToViewEnum.CatalogEdit ||
                    currentModule == NavigationToViewEnum.Edit) &&
                   !_panelsVisibilityManager.IsSearchVisible &&
                    _container.Storage.GalleryImages.HasItems();
        }

        /// <summary>
        /// Covers a subset of the modules CanNavigateToImage accepts, which leaves Edit as the only
        /// enabled module where grid moves run.
        /// </summary>
        private bool IsCurrentlyInStripe()
        {
            var currentModule = GetCurrentModule();
            return currentModule == NavigationToViewEnum.Catalog || currentModule == NavigationToViewEnum.CatalogEdit;
        }
        
    }
}
