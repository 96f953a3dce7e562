// Stand-in for Common.Core.Operations revertible operations (outside editor framework): working replacement, base of undo/redo operations.
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Models.State;

namespace Common.Core.Operations
{
    public interface IRevertibleOperation
    {
        /// <summary>The stateful object the operation changes.</summary>
        object Target { get; }

        Task UndoAsync();

        Task RedoAsync();
    }

    /// <summary>
    /// An undo/redo step of one stateful object. It holds the memento of the state to go to on
    /// the next undo or redo: undo sets it and keeps the replaced state for redo, and redo does
    /// the same the other way. Derived classes need a public parameterless constructor
    /// (IOperationManager.CreateOperation calls Initialize) and may override OnStateSetAsync.
    /// </summary>
    public abstract class RevertibleOperation<TState, TBridge> : IRevertibleOperation
    {
        public IStatefullObject<TState> StatefullObject { get; private set; }

        public IMemento<TState> Memento { get; private set; }

        public TBridge Bridge { get; private set; }

        public object Target => StatefullObject;

        public void Initialize(IStatefullObject<TState> statefullObject, IMemento<TState> memento, TBridge bridge)
        {
            StatefullObject = statefullObject;
            Memento = memento;
            Bridge = bridge;
        }

        public virtual Task UndoAsync()
        {
            return SwapStateAsync();
        }

        public virtual Task RedoAsync()
        {
            return SwapStateAsync();
        }

        /// <summary>Called after the stateful object took the state <paramref name="state"/>.</summary>
        protected virtual Task OnStateSetAsync(IMemento<TState> state)
        {
            return Task.CompletedTask;
        }

        private async Task SwapStateAsync()
        {
            var state = Memento;
            Memento = await StatefullObject.SetStateAsync(state).ConfigureAwait(false);
            await OnStateSetAsync(state).ConfigureAwait(false);
        }
    }
}
