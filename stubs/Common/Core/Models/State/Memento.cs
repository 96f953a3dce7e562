// Stand-in for Common.Core.Models.State (outside editor framework): working replacement, mementos of the undo/redo operation manager.
namespace Common.Core.Models.State
{
    /// <summary>A stored state of a stateful object.</summary>
    public interface IMemento<out T>
    {
        T GetData();
    }

    public class Memento<T> : IMemento<T>
    {
        private readonly T _data;

        public Memento(T data)
        {
            _data = data;
        }

        public T GetData()
        {
            return _data;
        }
    }
}
