// Stand-in for Common.Infrastructure.Mediators.Base (outside framework): working replacement, commands that call the handlers bound to them.
using System;

namespace Common.Infrastructure.Mediators.Base
{
    /// <summary>
    /// A command between the UI and its handler: Execute runs the bound ActionExecute, and does
    /// nothing when none is bound.
    /// </summary>
    public class CommandMediator
    {
        public Action ActionExecute { get; set; }

        public Func<bool> FunctionCanExecute { get; set; }

        public void Execute()
        {
            ActionExecute?.Invoke();
        }

        /// <summary>
        /// The answer of FunctionCanExecute; without one, whether a handler is bound.
        /// </summary>
        public bool CanExecute()
        {
            return FunctionCanExecute?.Invoke() ?? ActionExecute != null;
        }
    }

    /// <summary>
    /// A command that passes a parameter to its handler.
    /// </summary>
    public class ParametricCommandMediator<T>
    {
        public Action<T> ActionExecute { get; set; }

        public Func<bool> FunctionCanExecute { get; set; }

        public void Execute(T parameter)
        {
            ActionExecute?.Invoke(parameter);
        }
    }
}
