// Stand-in for Common.Core.Interfaces undo/redo interfaces (outside editor framework): working replacement, see Common.Core.Managers.OperationManager.
using System.Threading.Tasks;
using Common.Core.Models.State;
using Common.Core.Operations;

namespace Common.Core.Interfaces
{
    /// <summary>An object whose state an undo/redo operation can set back.</summary>
    public interface IStatefullObject<T>
    {
        /// <summary>Sets the given state and returns a memento of the state it replaced.</summary>
        Task<IMemento<T>> SetStateAsync(IMemento<T> state);
    }

    /// <summary>Undo and redo stacks of revertible operations.</summary>
    public interface IOperationManager
    {
        /// <summary>
        /// Creates an operation that sets <paramref name="statefullObject"/> back to
        /// <paramref name="memento"/> on undo.
        /// </summary>
        TOperation CreateOperation<TOperation, TState, TBridge>(IStatefullObject<TState> statefullObject, IMemento<TState> memento, TBridge bridge = default)
            where TOperation : RevertibleOperation<TState, TBridge>, new();

        /// <summary>Pushes a done operation on the undo stack and clears the redo stack.</summary>
        void Add<TState>(IRevertibleOperation operation, IMemento<TState> memento);

        bool CanUndo();

        bool CanRedo();

        /// <summary>Undoes the last operation; with clearRedo it cannot be redone.</summary>
        void Undo(bool clearRedo = false);

        void Redo();

        /// <summary>Drops every operation on the given stateful object from both stacks.</summary>
        void Remove(object statefullObject);
    }
}
