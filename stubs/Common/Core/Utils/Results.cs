// Stand-in for Common.Core.Utils (outside editor framework): working replacement, a holder of an operation's result.
namespace Common.Core.Utils
{
    public interface IResult<T>
    {
        T GetData();

        void SetResult(T data);
    }

    public interface IResultFactory
    {
        IResult<T> CreateResult<T>();
    }

    public class Result<T> : IResult<T>
    {
        private T _data;

        public T GetData()
        {
            return _data;
        }

        public void SetResult(T data)
        {
            _data = data;
        }
    }

    public class ResultFactory : IResultFactory
    {
        public IResult<T> CreateResult<T>()
        {
            return new Result<T>();
        }
    }
}
