/*
 * Drives metadata updates for image models. Short metadata is updated per catalog node, or forced
 * for one image with a cancellation token and a follow-up callback. It also updates full metadata,
 * starts and stops updating, queues actions with a priority flag and raises ImportFinished.
 */
namespace Sydalin.DAM.Core.Interfaces.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using Sydalin.DAM.Core.Models;

    public interface IImageImportingManager
    {
        event Action ImportFinished;

        bool IsFoldersImporting { get; }

        Task UpdateShortImagesMetadataIfNeededAsync(IEnumerable<IDAMImageModel> imageModels, ICatalogNodeModel catalogNodeModel);

        void ForceUpdateShortImagesMetadata(IDAMImageModel imageModel, CancellationToken token, Action afterUpdate);

        void UpdateImagesMetadataIfNeeded(IEnumerable<IDAMImageModel> imageModels);

        void UpdateImageMetadataIfNeeded(IDAMImageModel imageModel);

        void StopUpdate();

        void StartUpdate();

        void AddImages(List<Action> actions, bool highPriority);
    }
}
