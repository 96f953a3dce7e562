using System.Threading.Tasks;
using Common.Core.Models.State;
using Common.Core.Operations;
using Common.Infrastructure.ApplicationEnvironment;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;
using Unity;

namespace Sydalin.DAM.Core.Operations.Revertible
{
    /// <summary>
    /// Undo/redo step of one image's edit state. The base class swaps the image's current state
    /// with the stored one; afterwards the new current state is written to the catalog, the open
    /// document follows it and the image's preview is rebuilt.
    /// </summary>
    public class ChangeDAMImageStateOperation<TState, TPreviewManager> : RevertibleOperation<TState, IImageModelToDocumentBridge>
        where TState : DBImageStateDTO
        where TPreviewManager : IPreviewManager
    {
        protected override async Task OnStateSetAsync(IMemento<TState> state)
        {
            var image = (IDAMImageModel)StatefullObject;
            var dto = state.GetData();
            if (dto.ImageStateWrapper != null)
            {
                IOContainer.Instance.Resolve<IDBManager>().SetImageCurrentState(dto.ImageStateWrapper, image);
            }

            if (Bridge != null)
            {
                await Bridge.SetCurrentStepAsync(image, dto.CancellationToken).ConfigureAwait(false);
            }

            var previewManager = IOContainer.Instance.Resolve<TPreviewManager>();
            var parameters = new ImageGetPreviewParameters(image, previewManager.GetNeededPreviewSize(), image.SetImagePreview);
            previewManager.EnqueueUpdatePreview(parameters, dto.CancellationToken);
        }
    }
}
