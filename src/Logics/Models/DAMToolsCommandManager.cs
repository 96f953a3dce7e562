/*
 * Supplies the tool commands required by ToolsCommandManager, from brush and crop to color picker
 * and clipping display, each a CommandMediator built on first read and reused afterwards.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Storages;

namespace Sydalin.DAM.Core.Logics.Models
{
    public class DAMToolsCommandManager : ToolsCommandManager
    {
        /// <summary>
        /// Each field stays null until its property is first read; the field order differs from the
        /// property order, which has no effect.
        /// </summary>
        private CommandMediator _brush;
        private CommandMediator _crop;
        private CommandMediator _gradient;
        private CommandMediator _move;
        private CommandMediator _radial;
        private CommandMediator _cloneNStamp;
        private CommandMediator _erase;
        private CommandMediator _transform;
        private CommandMediator _colorPicker;
        private CommandMediator _showClipping;

        /// <summary>
        /// The getter uses ??=, so repeated reads return the same mediator, and a null stored
        /// through the protected setter is replaced by a new instance on the next read.
        /// </summary>
        public override CommandMediator Brush { get => _brush ??= new CommandMediator(); protected set => _brush = value; }
        public override CommandMediator Crop { get => _crop ??= new CommandMediator(); protected set => _crop = value; }
        public override CommandMediator Move { get => _move ??= new CommandMediator(); protected set => _move = value; }
        public override CommandMediator Gradient { get => _gradient ??= new CommandMediator(); protected set => _gradient = value; }
        public override CommandMediator Radial { get => _radial ??= new CommandMediator(); protected set => _radial = value; }
        public override CommandMediator CloneNStamp { get => _cloneNStamp ??= new CommandMediator(); protected set => _cloneNStamp = value; }
        public override CommandMediator Erase { get => _erase ??= new CommandMediator(); protected set => _erase = value; }
        /// <summary>
        /// Transform and ColorPicker follow the same pattern; each setter only stores the field and
        /// notifies no one.
        /// </summary>
        public override CommandMediator Transform { get => _transform ??= new CommandMediator(); protected set => _transform = value; }
        public override CommandMediator ColorPicker { get => _colorPicker ??= new CommandMediator(); protected set => _colorPicker = value; }
        /// <summary>
        /// ShowHideClipping is backed by _showClipping.
        /// </summary>
        public override CommandMediator ShowHideClipping { get => _showClipping ??= new CommandMediator(); protected set => _showClipping = value; }
    }
}
