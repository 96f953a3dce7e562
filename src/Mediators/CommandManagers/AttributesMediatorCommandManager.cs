/*
 * Binds the attribute commands of the DAM command container to handlers for image ratings, flags,
 * color labels, trash state, lost edits and show-in-explorer. The constructor is the only wiring
 * point. It looks up the shared containers through CommandMediatorContainer.Instance and gives
 * each command an execute delegate and a can-execute delegate. After that, the instance runs only
 * through those commands. Most handlers forward straight to AttributesManager or the lost-edits
 * manager. Reject-or-subtract, increase and decrease first read NavigationManager's current
 * module: in HDR and brush modules they forward to the common mode commands, and elsewhere they
 * act on flags or ratings.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Mediators.CommandManagers
{
    /// <summary>
    /// The delegates assigned in the constructor point at this instance, so the commands keep it
    /// reachable after construction.
    /// </summary>
    internal class AttributesMediatorCommandManager
    {
        /// <summary>
        /// Target of the rating, flag, color and trash commands, and of the default branch of the
        /// module-dependent commands.
        /// </summary>
        private readonly AttributesManager _attributesManager;
        /// <summary>
        /// Serves the three lost-edits commands: locate with a new folder, remove, and empty.
        /// </summary>
        private readonly ILostEditsManger _lostEditsManger;
        /// <summary>
        /// Read only for SelectedModel, by the show-in-explorer pair.
        /// </summary>
        private readonly DAMStorage _storage;
        /// <summary>
        /// Common container whose mode commands serve reject-or-subtract in the brush and crop
        /// modules. It is resolved from the singleton rather than injected.
        /// </summary>
        private readonly ICommonCommandMediatorContainer _mediatorContainer;
        /// <summary>
        /// Used only to disable show-in-explorer while the search panel is visible.
        /// </summary>
        private readonly IDAMPanelsVisibilityManager _panelsVisibilityManager;

        public AttributesMediatorCommandManager(AttributesManager attributesManager, ILostEditsManger lostEditsManger, DAMStorage storage,
            IDAMPanelsVisibilityManager panelsVisibilityManager)
        {
            // Each injected dependency is null-checked here, so a missing one fails at
            // construction rather than when a command first runs.
            _attributesManager = attributesManager.OrThrowIfNull(nameof(attributesManager));
            _lostEditsManger = lostEditsManger.OrThrowIfNull(nameof(lostEditsManger));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _panelsVisibilityManager = panelsVisibilityManager.OrThrowIfNull(nameof(panelsVisibilityManager));
            // Only the common container is kept. The DAM container is used just to wire delegates,
            // which the commands then hold.
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            var mediatorContainer = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
            mediatorContainer.AttributesCommands.MoveToTrash.ActionExecute = MoveToTrashExecute;
            mediatorContainer.AttributesCommands.MoveToTrash.FunctionCanExecute = MoveToTrashCanExecute;

            mediatorContainer.AttributesCommands.DeleteFromTrash.ActionExecute = DeleteFromTrashExecute;
            mediatorContainer.AttributesCommands.DeleteFromTrash.FunctionCanExecute = DeleteFromTrashCanExecute;

            mediatorContainer.AttributesCommands.ShowInExplorer.ActionExecute = ShowInExplorerExecute;
            mediatorContainer.AttributesCommands.ShowInExplorer.FunctionCanExecute = ShowInExplorerCanExecute;

            mediatorContainer.AttributesCommands.EmptyTrash.ActionExecute = EmptyTrashCommandExecute;
            mediatorContainer.AttributesCommands.EmptyTrash.FunctionCanExecute = EmptyTrashCommandCanExecute;

            mediatorContainer.AttributesCommands.RecoverFromTrash.ActionExecute = RecoverFromTrashExecute;
            mediatorContainer.AttributesCommands.RecoverFromTrash.FunctionCanExecute = RecoverFromTrashCanExecute;

            mediatorContainer.AttributesCommands.SetRating.ActionExecute = SetRatingCommandExecute;
            mediatorContainer.AttributesCommands.SetRating.FunctionCanExecute = SetRatingCommandCanExecute;

            mediatorContainer.AttributesCommands.IncreaseCommand.ActionExecute = IncreaseCommandExecute;
            mediatorContainer.AttributesCommands.IncreaseCommand.FunctionCanExecute = IncreaseCanExecute;

            mediatorContainer.AttributesCommands.DecreaseCommand.ActionExecute = DecreaseCommandExecute;
            mediatorContainer.AttributesCommands.DecreaseCommand.FunctionCanExecute = DecreaseCanExecute;

            // Reuses the selection-based rating check, so this command's availability comes from
            // GetCanSetRating even though its handler targets the image passed in the tuple.
            mediatorContainer.AttributesCommands.SetRatingWithoutSelection.ActionExecute = SetRatingWithoutSelectionCommandExecute;
            mediatorContainer.AttributesCommands.SetRatingWithoutSelection.FunctionCanExecute = SetRatingCommandCanExecute;

            mediatorContainer.AttributesCommands.SetColor.ActionExecute = SetColorCommandExecute;
            mediatorContainer.AttributesCommands.SetColor.FunctionCanExecute = SetColorCommandCanExecute;

            mediatorContainer.AttributesCommands.RejectOrSubtractCommand.ActionExecute = RejectOrSubtractCommandExecute;
            mediatorContainer.AttributesCommands.RejectOrSubtractCommand.FunctionCanExecute = RejectOrSubtractCommandCanExecute;

            mediatorContainer.AttributesCommands.SetFlag.ActionExecute = SetFlagCommandExecute;
            mediatorContainer.AttributesCommands.SetFlag.FunctionCanExecute = SetFlagCommandCanExecute;

            // Reuses the selection-based flag check, like the rating variant above.
            mediatorContainer.AttributesCommands.SetFlagWithoutSelection.ActionExecute = SetFlagWithoutSelectionCommandExecute;
            mediatorContainer.AttributesCommands.SetFlagWithoutSelection.FunctionCanExecute = SetFlagCommandCanExecute;

            // Both lost-edits removal commands share one availability check,
            // CanRemoveFromLostEdits.
            mediatorContainer.AttributesCommands.DeleteFromLostEdits.ActionExecute = DeleteFromLostEditsExecute;
            mediatorContainer.AttributesCommands.DeleteFromLostEdits.FunctionCanExecute = RemoveFromLostEditsCanExecute;

            mediatorContainer.AttributesCommands.EmptyLostEdits.ActionExecute = EmptyLostEditsExecute;
            mediatorContainer.AttributesCommands.EmptyLostEdits.FunctionCanExecute = RemoveFromLostEditsCanExecute;

            mediatorContainer.AttributesCommands.LocateImageWithNewFolder.ActionExecute = LocateImageWithNewFolderExecute;
            mediatorContainer.AttributesCommands.LocateImageWithNewFolder.FunctionCanExecute = LocateImageCanExecute;
        }

        private void LocateImageWithNewFolderExecute()
        {
            _lostEditsManger.LocateImageWithNewFolderExecuteAsync();
        }

        private bool LocateImageCanExecute()
        {
            return _lostEditsManger.CanLocateImage();
        }

        private bool RemoveFromLostEditsCanExecute()
        {
            return _lostEditsManger.CanRemoveFromLostEdits();
        }


        private void EmptyLostEditsExecute()
        {
            _lostEditsManger.EmptyLostEdits();
        }


        private void DeleteFromLostEditsExecute()
        {
            _lostEditsManger.RemoveFromLostEdits();
        }

        /// <summary>
        /// One command carries two meanings. In HDR, BrushErase and BrushDodgeAndBurn, availability
        /// comes from the matching mode command. In every other module it comes from GetCanSetFlag,
        /// because the handler then marks images as Rejected.
        /// </summary>
        private bool RejectOrSubtractCommandCanExecute()
        {
            var currentView = NavigationManager.Instance.GetCurrentModule();
            switch (currentView)
            {
                case NavigationToViewEnum.HDR:
                    return _mediatorContainer.ModesCommands.ChangeBrushMode.CanExecute();

                case NavigationToViewEnum.BrushErase:
                    return _mediatorContainer.ModesCommands.ChangeEraseMode.CanExecute();

                case NavigationToViewEnum.BrushDodgeAndBurn:
                    return _mediatorContainer.ModesCommands.ChangeDodgeBurnBrushMode.CanExecute();
                
                default:
                    return _attributesManager.GetCanSetFlag();
            }
        }

        /// <summary>
        /// Mirrors the availability switch and adds a Crop case that runs CropAspectRotate. Any
        /// other module applies ImageFlagType.Rejected through the overload that takes no image.
        /// </summary>
        private void RejectOrSubtractCommandExecute()
        {
            var currentView = NavigationManager.Instance.GetCurrentModule();
            switch (currentView)
            {
                case NavigationToViewEnum.HDR:
                    _mediatorContainer.ModesCommands.ChangeBrushMode.Execute();
                    break;
                    
                case NavigationToViewEnum.BrushErase:
                    _mediatorContainer.ModesCommands.ChangeEraseMode.Execute();
                    break;

                case NavigationToViewEnum.BrushDodgeAndBurn:
                    _mediatorContainer.ModesCommands.ChangeDodgeBurnBrushMode.Execute();
                    break;

                case NavigationToViewEnum.Crop:
                    _mediatorContainer.ModesCommands.CropAspectRotate.Execute();
                    break;

                default:
                    _attributesManager.SyncFlagAttributes(ImageFlagType.Rejected);
                    break;
            }
        }

        private bool RecoverFromTrashCanExecute()
        {
            return _attributesManager.GetCanRecoverFromTrash();
        }

        private bool DeleteFromTrashCanExecute()
        {
            return _attributesManager.GetCanDeleteFromTrash();
        }

        private bool SetFlagCommandCanExecute()
        {
            return _attributesManager.GetCanSetFlag();
        }

        /// <summary>
        /// A null flag is ignored, so running the command without a parameter does nothing.
        /// </summary>
        private void SetFlagCommandExecute(ImageFlagType? imageFlag)
        {
            if (imageFlag != null)
                _attributesManager.SyncFlagAttributes(imageFlag.Value);
        }

        /// <summary>
        /// Passes the tuple's image to the overload that takes an explicit image. A null tuple does
        /// nothing.
        /// </summary>
        private void SetFlagWithoutSelectionCommandExecute((IDAMImageModel image, ImageFlagType flag)? parameterTuple)
        {
            if (parameterTuple != null)
                _attributesManager.SyncFlagAttributes(parameterTuple.Value.image, parameterTuple.Value.flag);
        }

        /// <summary>
        /// A null color is ignored, so nothing is synced without a parameter.
        /// </summary>
        private void SetColorCommandExecute(ImageColorType? color)
        {
            if (color != null)
                _attributesManager.SyncColorAttributes(color.Value);
        }

        private bool SetColorCommandCanExecute()
        {
            return _attributesManager.GetCanSetColor();
        }

        private void ShowInExplorerExecute()
        {
            // The null-conditional call makes execution with no selected model a no-op.
            _storage.SelectedModel?.ShowInExplorer();
        }

        private bool ShowInExplorerCanExecute()
        {
            // Order matters: SelectedModel is null-checked before GetIsImageExist is called on it.
            // For example, with search hidden and a model selected whose image does not exist, the
            // result is false.
            return !_panelsVisibilityManager.IsSearchVisible && _storage.SelectedModel != null && _storage.SelectedModel.GetIsImageExist();
        }

        private void EmptyTrashCommandExecute()
        {
            _attributesManager.EmptyTrash();
        }

        private bool EmptyTrashCommandCanExecute()
        {
            return _attributesManager.GetCanEmptyTrash();
        }

        /// <summary>
        /// A null rating is ignored. The value is passed on unchanged, with no range check in this
        /// method.
        /// </summary>
        private void SetRatingCommandExecute(int? rating)
        {
            if (rating != null)
                _attributesManager.SyncRatingAttributes(rating.Value);
        }

        /// <summary>
        /// Uses the overload that takes an explicit image. A null tuple does nothing.
        /// </summary>
        private void SetRatingWithoutSelectionCommandExecute((IDAMImageModel image, int rating)? parameterTuple)
        {
            if (parameterTuple != null)
                _attributesManager.SyncRatingAttributes(parameterTuple.Value.image, parameterTuple.Value.rating);
        }

        private bool SetRatingCommandCanExecute()
        {
            return _attributesManager.GetCanSetRating();
        }

        private void RecoverFromTrashExecute()
        {
            // Recover and move-to-trash share SyncTrashAttribute and differ only by the flag,
            // false here and true below. Permanent deletion goes through SyncDeleteFromTrash
            // instead.
            _attributesManager.SyncTrashAttribute(false);
        }

        private void DeleteFromTrashExecute()
        {
            _attributesManager.SyncDeleteFromTrash();
        }

        private void MoveToTrashExecute()
        {
            _attributesManager.SyncTrashAttribute(true);
        }

        private bool MoveToTrashCanExecute()
        {
            return _attributesManager.GetCanMoveToTrash();
        }

        /// <summary>
        /// In HDR, CloneAndStamp, BrushErase and BrushDodgeAndBurn, availability comes from the
        /// common DecreaseBrushSize command. Otherwise it comes from GetCanSetRating, since the
        /// handler then lowers the rating. The common container is looked up again here instead of
        /// reading the field.
        /// </summary>
        private bool DecreaseCanExecute()
        {
            var currentModule = NavigationManager.Instance.GetCurrentModule();
            var mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            if ((currentModule is NavigationToViewEnum.HDR) ||
                (currentModule is NavigationToViewEnum.CloneAndStamp || currentModule is NavigationToViewEnum.BrushErase) ||
                (currentModule is NavigationToViewEnum.BrushDodgeAndBurn))
            {
                return mediatorContainer.ModesCommands.DecreaseBrushSize.CanExecute();
            }
            return _attributesManager.GetCanSetRating();
        }

        /// <summary>
        /// Same split as the decrease check, using IncreaseBrushSize for the four brush-capable
        /// modules.
        /// </summary>
        private bool IncreaseCanExecute()
        {
            var currentModule = NavigationManager.Instance.GetCurrentModule();
            var mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            if ((currentModule is NavigationToViewEnum.HDR) ||
                (currentModule is NavigationToViewEnum.CloneAndStamp || currentModule is NavigationToViewEnum.BrushErase) ||
                (currentModule is NavigationToViewEnum.BrushDodgeAndBurn))
            {
                return mediatorContainer.ModesCommands.IncreaseBrushSize.CanExecute();
            }
            return _attributesManager.GetCanSetRating();
        }

        /// <summary>
        /// HDR uses the generic brush-size command, while dodge-burn, clone-stamp and erase each
        /// have their own. Any other module raises the rating through IncreaseOrDecreaseRate(true).
        /// </summary>
        private void IncreaseCommandExecute()
        {
            var currentModule = NavigationManager.Instance.GetCurrentModule();
            var mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            switch (currentModule)
            {
                case NavigationToViewEnum.HDR:
                    mediatorContainer.ModesCommands.IncreaseBrushSize.Execute();
                    break;

                case NavigationToViewEnum.BrushDodgeAndBurn:
                    mediatorContainer.ModesCommands.IncreaseBrushSizeDnB.Execute();
                    break;

                case NavigationToViewEnum.CloneAndStamp:
                    mediatorContainer.ModesCommands.IncreaseBrushSizeCnS.Execute();
                    break;

                case NavigationToViewEnum.BrushErase:
                    mediatorContainer.ModesCommands.IncreaseBrushSizeErase.Execute();
                    break;

                default:
                    _attributesManager.IncreaseOrDecreaseRate(true);
                    break;
            }
        }

        /// <summary>
        /// Mirrors the increase handler with the decrease commands. Outside brush modules it calls
        /// IncreaseOrDecreaseRate(false).
        /// </summary>
        private void DecreaseCommandExecute()
        {
            var currentModule = NavigationManager.Instance.GetCurrentModule();
            var mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            switch (currentModule)
            {
                case NavigationToViewEnum.HDR:
                    mediatorContainer.ModesCommands.DecreaseBrushSize.Execute();
                    break;

                case NavigationToViewEnum.BrushDodgeAndBurn:
                    mediatorContainer.ModesCommands.DecreaseBrushSizeDnB.Execute();
                    break;

                case NavigationToViewEnum.CloneAndStamp:
                    mediatorContainer.ModesCommands.DecreaseBrushSizeCnS.Execute();
                    break;

                case NavigationToViewEnum.BrushErase:
                    mediatorContainer.ModesCommands.DecreaseBrushSizeErase.Execute();
                    break;

                default:
                    _attributesManager.IncreaseOrDecreaseRate(false);
                    break;
            }
        }
    }
}
