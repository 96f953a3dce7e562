using System.Linq;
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
    /// Undo/redo step of a batch paste, sync or reset over many images (a
    /// DAMImageStatefullGroupModel). The base class swaps the states of all images at once; the
    /// group model sets each image's current state and moves its document to the matching step
    /// itself. Afterwards the images' states are written to the catalog and their previews rebuilt.
    /// </summary>
    public class ChangeDAMImageStateGroupOperation<TState, TPreviewManager> : RevertibleOperation<TState, IImageModelToDocumentBridge>
        where TState : DBImagesStatesDTO
        where TPreviewManager : IPreviewManager
    {
        protected override async Task OnStateSetAsync(IMemento<TState> state)
        {
            var images = ((DAMImageStatefullGroupModel)StatefullObject).Images.ToArray();
            await IOContainer.Instance.Resolve<IDBManager>().SetImagesStatesWithCurrentAsync(images).ConfigureAwait(false);

            var previewManager = IOContainer.Instance.Resolve<TPreviewManager>();
            foreach (var image in images)
            {
                var parameters = new ImageGetPreviewParameters(image, previewManager.GetNeededPreviewSize(), image.SetImagePreview);
                previewManager.EnqueueUpdatePreview(parameters, state.GetData().CancellationToken);
            }
        }
    }
}
