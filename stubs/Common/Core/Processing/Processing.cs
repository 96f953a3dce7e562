// Stand-in for Common.Core.Processing (outside editor framework): plain stand-in, the editor's processing pipeline; with no engine here operations complete at once without an image.
using System;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Settings;
using Common.Core.Operations;
using Common.Core.Operations.Crop;

namespace Common.Core.Processing
{
    public class ProcessingManager : IProcessingManager
    {
        public ProcessingManager(IProcessingSettings processingSettings)
        {
        }

        public event Action<IPropagateExceptionEventArgs<IDisposable>> OperationFailed;

        public void EnqueueOperationMain(CropOperation operation)
        {
        }

        /// <summary>No processing state exists here, so the operation's result is the default.</summary>
        public Task<T> EnqueueOperationMainAsync<T>(PauseOperation<T> operation)
        {
            return Task.FromResult(default(T));
        }

        public void Dispose()
        {
        }
    }

    public class ProcessingDocumentData
    {
    }
}
