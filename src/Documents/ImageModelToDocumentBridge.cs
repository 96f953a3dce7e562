using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.Extensions;
using Sydalin.Core.Storages;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Documents
{
    /// <summary>
    /// Moves the document open in the editor to its image's current state, after that state was
    /// set from the gallery (undo or redo of an edit). An image that is not open has no document
    /// and needs nothing.
    /// </summary>
    public class ImageModelToDocumentBridge : IImageModelToDocumentBridge
    {
        private readonly SydalinStorage _sydalinStorage;
        private readonly IImageLoader _imageLoader;

        public ImageModelToDocumentBridge(SydalinStorage sydalinStorage, IImageLoader imageLoader)
        {
            _sydalinStorage = sydalinStorage.OrThrowIfNull(nameof(sydalinStorage));
            _imageLoader = imageLoader.OrThrowIfNull(nameof(imageLoader));
        }

        public Task SetCurrentStepAsync(IDAMImageModel imageModel, CancellationToken cancellationToken)
        {
            var document = _sydalinStorage.CurrentImageDocument;
            var state = imageModel.CurrentState;
            if (document?.HistoryService == null || state == null || document.Guid != imageModel.Guid)
            {
                return Task.CompletedTask;
            }

            return document.HistoryService.ToStepAsync(document, new DAMDeserializeSpecific(_imageLoader, imageModel), state.Guid, cancellationToken);
        }
    }
}
