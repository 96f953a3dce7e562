namespace Sydalin.DAM.Core.Managers
{
#if !MAC
    using Common.Core.Interfaces;
    using Common.Infrastructure.Enums;
    using Common.Infrastructure.Extensions;
    using DataModels;
    using Enums;
    using Interfaces;
    using Models;
    using Storages;
    using System.Threading;
    using Unity;

    /// <summary>
    /// Represents a bind manager.
    /// </summary>
    public class BindManager : IBindManager
    {
        private readonly IPreviewManager _previewManager;
        private readonly DAMStorage _damStorage;

        /// <summary>
        /// Initializes a new instance of <see cref="BindManager"/>.
        /// </summary>
        /// <param name="previewManager">The preview manager.</param>
        /// <param name="damStorage">The storage.</param>
        [InjectionConstructor]
        public BindManager(IPreviewManager previewManager, DAMStorage damStorage)
        {
            _previewManager = previewManager.OrThrowIfNull(nameof(previewManager));
            _damStorage = damStorage.OrThrowIfNull(nameof(damStorage));
        }

        /// <summary>
        /// Refresh the selected node preview after selected node was updated.
        /// </summary>
        /// <param name="guid">Guid of model.</param>
        public void DocumentUpdated(string guid = null)
        {
            IDAMImageModel selectedDAMImage;

            if (string.IsNullOrEmpty(guid) || !_damStorage.ImageCache.TryGetImageModelByGuid(guid, out selectedDAMImage))
            {
                selectedDAMImage = _damStorage.SelectedModel;
            }

            if (selectedDAMImage == null)
            {
                return;
            }

            var parameters = new ImageGetPreviewParameters(selectedDAMImage, _previewManager.GetNeededPreviewSize(), selectedDAMImage.SetImagePreview, true);
            _previewManager.EnqueueUpdatePreview(parameters, CancellationToken.None, SubPriorityEnum.FairlyHigh);
        }
    }
#endif
}
