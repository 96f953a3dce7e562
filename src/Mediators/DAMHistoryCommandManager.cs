/*
 * Exposes undo, undo-with-clear and redo as three lazily created command mediators. Each is built
 * on first read and then reused, so every consumer of one manager shares the same objects. The
 * protected setters let a subclass swap a mediator, but consumers that still hold the old one
 * won't see the new one.
 */
#region Usings

using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Base;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.History.HistoryDevelopProcessor;
using Sydalin.DAM.Core.Interfaces.Develop;

#endregion

namespace Sydalin.DAM.Core.Mediators
{
    public class DAMHistoryCommandManager
    {
        private CommandMediator _undo;
        private CommandMediator _undoWithClear;
        private CommandMediator _redo;

        public CommandMediator Undo
        {
            get => _undo ?? (_undo = new CommandMediator());
            protected set => _undo = value;
        }

        public CommandMediator UndoWithClear
        {
            get => _undoWithClear ?? (_undoWithClear = new CommandMediator());
            protected set => _undoWithClear = value;
        }

        public CommandMediator Redo
        {
            get => _redo ?? (_redo = new CommandMediator());
            protected set => _redo = value;
        }
    }
}
