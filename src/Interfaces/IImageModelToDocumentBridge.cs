/*
 * Sets the current step for an image model asynchronously; the token lets a caller cancel it.
 */
using System.Threading;
using System.Threading.Tasks;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Interfaces
{
    public interface IImageModelToDocumentBridge
    {
        Task SetCurrentStepAsync(IDAMImageModel imageModel, CancellationToken cancellationToken);
    }
}
