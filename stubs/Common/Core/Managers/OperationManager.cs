// Stand-in for Common.Core.Managers.OperationManager (outside editor framework): working replacement, undo/redo stacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Models.State;
using Common.Core.Operations;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Core.Managers
{
    /// <summary>
    /// Keeps the undo and redo stacks. The stacks change at once; the operations' own undo and
    /// redo work runs one after another in the background, in call order.
    /// </summary>
    public class OperationManager : IOperationManager
    {
        private readonly object _lock = new object();
        private readonly List<IRevertibleOperation> _undoStack = new List<IRevertibleOperation>();
        private readonly List<IRevertibleOperation> _redoStack = new List<IRevertibleOperation>();
        private Task _lastExecution = Task.CompletedTask;

        public TOperation CreateOperation<TOperation, TState, TBridge>(IStatefullObject<TState> statefullObject, IMemento<TState> memento, TBridge bridge = default)
            where TOperation : RevertibleOperation<TState, TBridge>, new()
        {
            var operation = new TOperation();
            operation.Initialize(statefullObject, memento, bridge);
            return operation;
        }

        public void Add<TState>(IRevertibleOperation operation, IMemento<TState> memento)
        {
            lock (_lock)
            {
                _undoStack.Add(operation);
                _redoStack.Clear();
            }
        }

        public bool CanUndo()
        {
            lock (_lock)
            {
                return _undoStack.Count > 0;
            }
        }

        public bool CanRedo()
        {
            lock (_lock)
            {
                return _redoStack.Count > 0;
            }
        }

        public void Undo(bool clearRedo = false)
        {
            lock (_lock)
            {
                var operation = Pop(_undoStack);
                if (operation == null)
                {
                    return;
                }

                if (!clearRedo)
                {
                    _redoStack.Add(operation);
                }

                Execute(operation.UndoAsync);
            }
        }

        public void Redo()
        {
            lock (_lock)
            {
                var operation = Pop(_redoStack);
                if (operation == null)
                {
                    return;
                }

                _undoStack.Add(operation);
                Execute(operation.RedoAsync);
            }
        }

        public void Remove(object statefullObject)
        {
            lock (_lock)
            {
                _undoStack.RemoveAll(o => Equals(o.Target, statefullObject));
                _redoStack.RemoveAll(o => Equals(o.Target, statefullObject));
            }
        }

        private static IRevertibleOperation Pop(List<IRevertibleOperation> stack)
        {
            var operation = stack.LastOrDefault();
            if (operation != null)
            {
                stack.RemoveAt(stack.Count - 1);
            }

            return operation;
        }

        private void Execute(Func<Task> work)
        {
            _lastExecution = _lastExecution.ContinueWith(async _ =>
            {
                try
                {
                    await work().ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    Log.Error(exception);
                }
            }, TaskScheduler.Default).Unwrap();
        }
    }
}
