/*
 * Supplies the mask commands required by MaskCommandManager, each as a CommandMediator that is
 * created on first read and then reused, so every caller reading a property gets the same
 * instance.
 */
using Common.Core.Abstract;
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
    public class DAMMaskCommandManager : MaskCommandManager
    {
        /// <summary>
        /// Each backing field stays null until its matching getter runs; a derived class can
        /// replace the fields through the protected setters.
        /// </summary>
        private CommandMediator _clearMask;
        private CommandMediator _invertMask;
        private CommandMediator _fillMask;
        private CommandMediator _copyMask;
        private CommandMediator _pasteMask;
        private CommandMediator _showMask;
        private CommandMediator _hideMask;
        private CommandMediator _switchMask;

        /// <summary>
        /// Because the getter uses ??=, assigning null through the setter does not leave the
        /// property empty: the next read creates a fresh mediator, distinct from any handed out
        /// before.
        /// </summary>
        public override CommandMediator ClearMask { get => _clearMask ??= new CommandMediator(); protected set => _clearMask = value; }
        public override CommandMediator InvertMask { get => _invertMask ??= new CommandMediator(); protected set => _invertMask = value; }
        public override CommandMediator FillMask { get => _fillMask ??= new CommandMediator(); protected set => _fillMask = value; }
        public override CommandMediator CopyMask { get => _copyMask ??= new CommandMediator(); protected set => _copyMask = value; }
        public override CommandMediator PasteMask { get => _pasteMask ??= new CommandMediator(); protected set => _pasteMask = value; }
        public override CommandMediator ShowMask { get => _showMask ??= new CommandMediator(); protected set => _showMask = value; }
        public override CommandMediator HideMask { get => _hideMask ??= new CommandMediator(); protected set => _hideMask = value; }
        /// <summary>
        /// SwitchMaskVisibility is backed by _switchMask.
        /// </summary>
        public override CommandMediator SwitchMaskVisibility { get => _switchMask ??= new CommandMediator(); protected set => _switchMask = value; }
    }
}
