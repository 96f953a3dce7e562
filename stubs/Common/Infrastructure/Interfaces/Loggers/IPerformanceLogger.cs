// Stand-in for Common.Infrastructure.Interfaces.Loggers (outside framework): working replacement, the performance logger contract.
using System;
using System.Threading.Tasks;

namespace Common.Infrastructure.Interfaces.Loggers
{
    public interface IPerformanceLogger
    {
        /// <summary>
        /// Starts timing; disposing the result logs the message with the elapsed time.
        /// </summary>
        IDisposable WithMessage(string message);

        void LogExecutionTime(Action action, string message);

        Task<T> LogExecutionTimeAsync<T>(Func<Task<T>> function, string message);
    }
}
