/*
 * Supplies the DAM gallery command mediators by overriding GalleryCommandManager properties with
 * lazily created CommandMediator instances. Each getter makes its mediator on first read and
 * returns that same instance afterwards, so code that binds an action to a command and code that
 * executes it work on one object. Nothing is created until a property is first read.
 */
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;

namespace Sydalin.DAM.Core.Logics.Models
{
    /// <summary>
    /// Adds no behaviour beyond creating the mediators on demand.
    /// </summary>
    public class DAMGalleryCommandManager : GalleryCommandManager
    {
        #region Fields

        /// <summary>
        /// Backing fields, null until the matching property is first read; nothing in this class
        /// resets them.
        /// </summary>
        private CommandMediator _switchView;
        private CommandMediator _navigateToSingleImageView;
        private CommandMediator _navigateToGalleryView;
        private CommandMediator _navigateToNextImage;
        private CommandMediator _navigateToPreviousImage;
        private CommandMediator _navigateToUpperImage;
        private CommandMediator _navigateToLowerImage;
        private CommandMediator _navigateToFirstInRowImage;
        private CommandMediator _navigateToLastInRowImage;
        private CommandMediator _navigateToFirstImage;
        private CommandMediator _navigateToLastImage;
        private CommandMediator _navigateToPageUpImage;
        private CommandMediator _navigateToPageDownImage;
        private CommandMediator _copyAdjustment;
        private CommandMediator _syncAdjustment;
        private CommandMediator _resetAdjustment;
        private CommandMediator _pasteAdjustment;
        private CommandMediator _selectAll;
        private CommandMediator _deselectAll;

        #endregion

        #region Properties

        /// <summary>
        /// The ?? pattern creates and stores the mediator in one expression, so the first and every
        /// later read return the same object; e.g. reading SwitchView twice yields one instance,
        /// and an action set through the first read is still there on the second.
        /// </summary>
        public override CommandMediator SwitchView => this._switchView ?? (this._switchView = new CommandMediator());
        public override CommandMediator NavigateToSingleImageView => this._navigateToSingleImageView ?? (this._navigateToSingleImageView = new CommandMediator());
        public override CommandMediator NavigateToGalleryView => this._navigateToGalleryView ?? (this._navigateToGalleryView = new CommandMediator());
        public override CommandMediator NavigateToNextImage => this._navigateToNextImage ?? (this._navigateToNextImage = new CommandMediator());
        public override CommandMediator NavigateToPreviousImage => this._navigateToPreviousImage ?? (this._navigateToPreviousImage = new CommandMediator());
        public override CommandMediator NavigateToUpperImage => this._navigateToUpperImage ?? (this._navigateToUpperImage = new CommandMediator());
        public override CommandMediator NavigateToLowerImage => this._navigateToLowerImage ?? (this._navigateToLowerImage = new CommandMediator());
        public override CommandMediator NavigateToFirstInRowImage => this._navigateToFirstInRowImage ?? (this._navigateToFirstInRowImage = new CommandMediator());
        public override CommandMediator NavigateToLastInRowImage => this._navigateToLastInRowImage ?? (this._navigateToLastInRowImage = new CommandMediator());
        public override CommandMediator NavigateToFirstImage => this._navigateToFirstImage ?? (this._navigateToFirstImage = new CommandMediator());
        public override CommandMediator NavigateToLastImage => this._navigateToLastImage ?? (this._navigateToLastImage = new CommandMediator());
        public override CommandMediator NavigateToPageUpImage => this._navigateToPageUpImage ?? (this._navigateToPageUpImage = new CommandMediator());
        public override CommandMediator NavigateToPageDownImage => this._navigateToPageDownImage ?? (this._navigateToPageDownImage = new CommandMediator());
        /// <summary>
        /// The adjustment commands follow the same lazy pattern and, unlike the image command
        /// manager's properties, expose no setter.
        /// </summary>
        public override CommandMediator CopyAdjustment => this._copyAdjustment ?? (this._copyAdjustment = new CommandMediator());
        public override CommandMediator SyncAdjustment => this._syncAdjustment ?? (this._syncAdjustment = new CommandMediator());
        public override CommandMediator ResetAdjustment => this._resetAdjustment ?? (this._resetAdjustment = new CommandMediator());
        public override CommandMediator PasteAdjustment => this._pasteAdjustment ?? (this._pasteAdjustment = new CommandMediator());
        /// <summary>
        /// Selection commands, created the same way on first read.
        /// </summary>
        public override CommandMediator SelectAll => this._selectAll ?? (this._selectAll = new CommandMediator());
        public override CommandMediator DeselectAll => this._deselectAll ?? (this._deselectAll = new CommandMediator());

        #endregion
    }
}
