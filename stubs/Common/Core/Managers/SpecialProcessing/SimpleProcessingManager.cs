// Stand-in for Common.Core.Managers.SpecialProcessing (outside editor framework): plain stand-in, the processing pipeline of export and preview documents; with no engine here operations complete at once without an image.
using System;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Operations;
using Common.Core.Operations.Crop;
using Common.Core.Operations.Layers;

namespace Common.Core.Managers.SpecialProcessing
{
    public class SimpleProcessingManager : IProcessingManager
    {
        public event Action<IPropagateExceptionEventArgs<IDisposable>> OperationFailed;

        public void EnqueueOperationMain(CropOperation operation)
        {
        }

        /// <summary>No processing state exists here, so the operation's result is the default.</summary>
        public Task<T> EnqueueOperationMainAsync<T>(PauseOperation<T> operation)
        {
            return Task.FromResult(default(T));
        }

        public void EnqueueMainOperation(CropOperation operation)
        {
        }

        /// <summary>There is no processed image: the callback gets null at once.</summary>
        public void EnqueueMainOperation(PrintOperation operation)
        {
            operation.Callback?.Invoke(null);
        }

        public void Dispose()
        {
        }
    }
}
