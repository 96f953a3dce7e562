// Stand-in for Common.Core.Operations (outside editor framework): plain stand-in, a processing operation that runs a function on the paused processing state.
using System;
using Common.Core.Interfaces;

namespace Common.Core.Operations
{
    public class PauseOperation<T>
    {
        public PauseOperation(Func<IProcessingExtended, T> function)
        {
        }
    }
}
