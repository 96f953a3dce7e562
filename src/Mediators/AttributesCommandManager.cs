/*
 * Groups the commands for image attributes (colour label, rating, flag) with those for trash, lost
 * edits, showing in explorer and relocating an image, each exposed as a mediator object. Invokers
 * and handlers reach each mediator through the same property. Every property creates its mediator
 * on first read and caches it in a backing field, so all readers of one manager instance share
 * that object until a subclass swaps it through the protected setter. No command logic lives here,
 * and nothing requires the properties to be read in a particular order.
 */
#region Usings

using Common.Infrastructure.Enums.Events;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Base;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.AdvancedSearch;
using Sydalin.DAM.Core.Pages.NavigationService.Pages;
using Sydalin.DAM.Core.Viewers;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Infrastructure.Interfaces;
using Sydalin.DAM.Infrastructure.Interfaces.Controllers;
using Sydalin.DAM.Infrastructure.Interfaces.Nodes.RootManagers;
using Prism.Events;
using Unity;

#endregion

namespace Sydalin.DAM.Core.Mediators
{
    /// <summary>
    /// A new instance starts with every backing field null and fills each one only when its
    /// property is first read.
    /// </summary>
    public class AttributesCommandManager
    {
        /// <summary>
        /// These fields stay null until the matching getter runs, so code in a subclass that reads
        /// a field directly instead of the property can see null.
        /// </summary>
        private ParametricCommandMediator<ImageColorType?> _setColor;
        private ParametricCommandMediator<int?> _setRating;
        private CommandMediator _increaseCommand;
        private CommandMediator _decreaseCommand;
        /// <summary>
        /// Pairs the image model with the rating in one nullable tuple, so the target image travels
        /// with the value instead of being implied.
        /// </summary>
        private ParametricCommandMediator<(IDAMImageModel imageModel, int rating)?> _setRatingWithoutSelection;
        private ParametricCommandMediator<ImageFlagType?> _setFlag;
        private CommandMediator _rejectOrSubtractCommand;

        /// <summary>
        /// Same pairing as the rating variant, here with a flag type.
        /// </summary>
        private ParametricCommandMediator<(IDAMImageModel imageModel, ImageFlagType flagType)?> _setFlagWithoutSelection;
        private CommandMediator _moveToTrash;
        private CommandMediator _deleteFromTrash;
        private CommandMediator _recoverFromTrash;
        private CommandMediator _emptyTrash;
        private CommandMediator _showInExplorer;
        private CommandMediator _deleteFromLostEdits;
        private CommandMediator _emptyLostEdits;
        private CommandMediator _locateImageWithNewFolder;


        public ParametricCommandMediator<ImageColorType?> SetColor
        {
            // The null-coalescing assignment builds the mediator once and later reads return the
            // cached instance. For example, two reads of SetColor yield the same object, so a
            // handler attached through one read sees executions sent through the other.
            get => _setColor ?? (_setColor = new ParametricCommandMediator<ImageColorType?>());
            // Swapping the mediator here leaves anything attached to the previous instance on that
            // old object, so a replacement has to happen before handlers and invokers take their
            // reference.
            protected set => _setColor = value;
        }

        public ParametricCommandMediator<int?> SetRating
        {
            // The int? parameter lets a caller pass either a number or null; what each value means
            // is decided where the command is handled, not here.
            get => _setRating ?? (_setRating = new ParametricCommandMediator<int?>());
            protected set => _setRating = value;
        }

        public CommandMediator IncreaseCommand
        {
            get => _increaseCommand ?? (_increaseCommand = new CommandMediator());
            protected set => _increaseCommand = value;
        }

        public CommandMediator DecreaseCommand
        {
            get => _decreaseCommand ?? (_decreaseCommand = new CommandMediator());
            protected set => _decreaseCommand = value;
        }

        public ParametricCommandMediator<(IDAMImageModel imageModel, int rating)?> SetRatingWithoutSelection
        {
            get => _setRatingWithoutSelection ?? (_setRatingWithoutSelection =
                       new ParametricCommandMediator<(IDAMImageModel imageModel, int rating)?>());
            protected set => _setRatingWithoutSelection = value;
        }

        public ParametricCommandMediator<ImageFlagType?> SetFlag
        {
            get => _setFlag ?? (_setFlag = new ParametricCommandMediator<ImageFlagType?>());
            protected set => _setFlag = value;
        }

        public CommandMediator RejectOrSubtractCommand
        {
            get => _rejectOrSubtractCommand ?? (_rejectOrSubtractCommand = new CommandMediator());
            protected set => _rejectOrSubtractCommand = value;
        }

        public ParametricCommandMediator<(IDAMImageModel imageModel, ImageFlagType flagType)?>
            SetFlagWithoutSelection
        {
            get => _setFlagWithoutSelection ?? (_setFlagWithoutSelection =
                       new ParametricCommandMediator<(IDAMImageModel imageModel, ImageFlagType flagType)?>());
            protected set => _setFlagWithoutSelection = value;
        }

        /// <summary>
        /// Unlike the typed mediators above, the trash, lost-edits, explorer and relocate entries
        /// use the non-generic CommandMediator, so no argument type is declared for them here.
        /// </summary>
        public CommandMediator MoveToTrash
        {
            get => _moveToTrash ?? (_moveToTrash = new CommandMediator());
            protected set => _moveToTrash = value;
        }

        public CommandMediator DeleteFromTrash
        {
            get => _deleteFromTrash ?? (_deleteFromTrash = new CommandMediator());
            protected set => _deleteFromTrash = value;
        }

        public CommandMediator RecoverFromTrash
        {
            get => _recoverFromTrash ?? (_recoverFromTrash = new CommandMediator());
            protected set => _recoverFromTrash = value;
        }

        public CommandMediator EmptyTrash
        {
            get => _emptyTrash ?? (_emptyTrash = new CommandMediator());
            protected set => _emptyTrash = value;
        }

        public CommandMediator ShowInExplorer
        {
            get => _showInExplorer ?? (_showInExplorer = new CommandMediator());
            protected set => _showInExplorer = value;
        }

        public CommandMediator DeleteFromLostEdits
        {
            get => _deleteFromLostEdits ?? (_deleteFromLostEdits = new CommandMediator());
            protected set => _deleteFromLostEdits = value;
        }

        public CommandMediator EmptyLostEdits
        {
            get => _emptyLostEdits ?? (_emptyLostEdits = new CommandMediator());
            protected set => _emptyLostEdits = value;
        }

        public CommandMediator LocateImageWithNewFolder
        {
            get => _locateImageWithNewFolder ?? (_locateImageWithNewFolder = new CommandMediator());
            protected set => _locateImageWithNewFolder = value;
        }
    }
}
