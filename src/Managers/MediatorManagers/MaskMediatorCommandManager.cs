/*
 * Connects the shared mask commands (clear, invert, fill, copy, paste, show, hide) to handlers
 * that act on the DAM container's current image document. The constructor stores the container and
 * then wires each command's execute action and can-execute function. Each execute handler fetches
 * the current document at call time and passes it, with the current layout's ID, to the document's
 * MasksService. Show and hide instead call ShowMask with true or false. The can-execute functions
 * share two checks that read the current layout and layer, and both return false when no document
 * is open.
 */
using System;
using Common.Core.Interfaces;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Sydalin.DAM.Core.Containers;

namespace Sydalin.DAM.Core.Managers.MediatorManagers
{
    /// <summary>
    /// Mask mediator command manager.
    /// </summary>
    internal class MaskMediatorCommandManager
    {
        /// <summary>
        /// The current document is read from this container on every call rather than kept here, so
        /// a change of document needs no rewiring.
        /// </summary>
        private DAMContainer _container;

        /// <summary>
        /// Mask mediator command manager constructor.
        /// </summary>
        /// <param name="container">DAM container.</param>
        public MaskMediatorCommandManager(DAMContainer container)
        {
            _container = container;
            // The container must be assigned before Init, because every wired handler reads it.
            Init();
        }

        private void Init()
        {
            // The command objects come from the process-wide CommandMediatorContainer singleton;
            // this class supplies only their behaviour.
            var maskCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().MaskCommands;

            // Clear and copy use the stricter has-mask check; invert, fill, paste, show and hide
            // only need a selected layer other than the base one.
            maskCommands.ClearMask.ActionExecute = ClearMaskExecute;
            maskCommands.ClearMask.FunctionCanExecute = ClearMaskCanExecute;

            maskCommands.InvertMask.ActionExecute = InvertMaskExecute;
            maskCommands.InvertMask.FunctionCanExecute = InvertMaskCanExecute;

            maskCommands.FillMask.ActionExecute = FillMaskExecute;
            maskCommands.FillMask.FunctionCanExecute = FillMaskCanExecute;

            maskCommands.CopyMask.ActionExecute = CopyMaskExecute;
            maskCommands.CopyMask.FunctionCanExecute = CopyMaskCanExecute;

            maskCommands.PasteMask.ActionExecute = PasteMaskExecute;
            maskCommands.PasteMask.FunctionCanExecute = PasteMaskCanExecute;

            maskCommands.ShowMask.ActionExecute = ShowMaskExecute;
            maskCommands.ShowMask.FunctionCanExecute = ShowMaskCanExecute;

            maskCommands.HideMask.ActionExecute = HideMaskExecute;
            maskCommands.HideMask.FunctionCanExecute = HideMaskCanExecute;
        }

        #region Clear Mask

        private void ClearMaskExecute()
        {
            // OperationCanceledException is swallowed, so a cancelled mask operation ends
            // silently; any other exception still propagates to the caller.
            try
            {
                var document = GetCurrentDocument();
                document.MasksService.ClearMask(document, document.CurrentLayout.ID);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private bool ClearMaskCanExecute()
        {
            return IsFilterOrNonBaseLayerHasMask();
        }

        #endregion Clear Mask

        #region Invert Mask

        private void InvertMaskExecute()
        {
            try
            {
                var document = GetCurrentDocument();
                document.MasksService.InvertMask(document, document.CurrentLayout.ID);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private bool InvertMaskCanExecute()
        {
            return IsFilterOrNonBaseLayerSelected();
        }

        #endregion Invert Mask

        #region Fill Mask

        private void FillMaskExecute()
        {
            try
            {
                var document = GetCurrentDocument();
                document.MasksService.FillMask(document, document.CurrentLayout.ID);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private bool FillMaskCanExecute()
        {
            return IsFilterOrNonBaseLayerSelected();
        }

        #endregion Fill Mask

        #region Copy Mask

        private void CopyMaskExecute()
        {
            try
            {
                var document = GetCurrentDocument();
                document.MasksService.CopyMask(document, document.CurrentLayout.ID);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private bool CopyMaskCanExecute()
        {
            return IsFilterOrNonBaseLayerHasMask();
        }

        #endregion Copy Mask

        #region Paste Mask

        private void PasteMaskExecute()
        {
            try
            {
                var document = GetCurrentDocument();
                document.MasksService.PasteMask(document, document.CurrentLayout.ID);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private bool PasteMaskCanExecute()
        {
            return IsFilterOrNonBaseLayerSelected();
        }

        #endregion Paste Mask

        #region Show/Hide Mask

        private void ShowMaskExecute()
        {
            // Show and hide have no try/catch, and ShowMask receives only a flag, not the document
            // or a layout ID.
            var document = GetCurrentDocument();
            document.MasksService.ShowMask(true);
        }

        private bool ShowMaskCanExecute()
        {
            return IsFilterOrNonBaseLayerSelected();
        }

        private void HideMaskExecute()
        {
            var document = GetCurrentDocument();
            document.MasksService.ShowMask(false);
        }

        private bool HideMaskCanExecute()
        {
            return IsFilterOrNonBaseLayerSelected();
        }

        #endregion Show/Hide Mask

        #region Private

        /// <summary>
        /// Check if filter or non base layer are selected.
        /// </summary>
        /// <returns>is filter or non base layer selected.</returns>
        private bool IsFilterOrNonBaseLayerSelected()
        {
            // Both outputs are null when no document is open, which makes this check return false.
            GetCurrentLayoutAndLayer(out var layout, out var layer);
            if (layer == null)
            {
                return false;
            }

            // This is a reference comparison. Any current layer that is a different object from
            // the current layout passes at once, whatever its base status.
            if (layer != layout)
            {
                return true;
            }

            // When the layer is the layout itself, only a non-base one qualifies; for example, the
            // base layout gives false.
            return !layer.IsBaseLayer;
        }

        /// <summary>
        /// Check if filter or non base layer are selected and if mask present.
        /// </summary>
        /// <returns>is filter or non base layer selected and if mask present.</returns>
        private bool IsFilterOrNonBaseLayerHasMask()
        {
            GetCurrentLayoutAndLayer(out var layout, out var layer);
            if (layer == null)
            {
                return false;
            }

            // As above, a layer other than the layout returns true without its mask being looked
            // at.
            if (layer != layout)
            {
                return true;
            }

            // A layout selected as its own layer must also be non-base and have a non-null Mask. A
            // non-base layout without a mask gives false.
            return !layer.IsBaseLayer && layout.Mask != null;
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
        /// Get current layout and layer.
        /// </summary>
        /// <param name="layout">Current layout.</param>
        /// <param name="layer">Current layer.</param>
        private void GetCurrentLayoutAndLayer(out ILayout layout, out ILayer layer)
        {
            var document = GetCurrentDocument();

            // Null-conditional access lets the can-execute checks run without throwing when there
            // is no current document.
            layout = document?.CurrentLayout;
            layer  = document?.CurrentLayer;
        }

        #endregion Private
    }
}
