/*
 * Turns image import and metadata requests into queued work at low or high priority, or runs
 * metadata filling directly. It owns a metadata model and an importing queue built on that model.
 * One cancellation source is shared by all methods: StopUpdate cancels it and stops the queue,
 * while StartUpdate cancels it, replaces it and restarts the queue. The queue's ImportFinished is
 * relayed through this class's own event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Metadata;

namespace Sydalin.DAM.Core.Managers
{
    public class ImageUpdatingManager : IImageImportingManager
    {
        public event Action ImportFinished;

        private readonly ImportingQueueModel _importingQueueModel;
        private readonly MetadataModel _exivUpdateModel;
        private readonly IImagesManager _imagesManager;
        /// <summary>
        /// Replaced on each StartUpdate. Methods read the current instance on every use, so
        /// requests made after a restart get the new token.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public bool IsFoldersImporting => _imagesManager.IsFoldersImporting;

        public ImageUpdatingManager(IDBManager dbManager, IImagesManager imagesManager, IExifLoader exifLoader, Common.Infrastructure.Interfaces.IEventMediatorContainer mediatorContainer)
        {
            _imagesManager = imagesManager;
            _exivUpdateModel = new MetadataModel(dbManager, imagesManager, exifLoader, mediatorContainer);
            _importingQueueModel = new ImportingQueueModel(imagesManager, _exivUpdateModel);
            _cancellationTokenSource = new CancellationTokenSource();
            _importingQueueModel.ImportFinished += RaiseImportFinished;
        }

        /// <summary>
        /// Runs on the thread pool. If at least one image needs a short metadata update, every
        /// image in the list is queued, not only the ones that need it, as one low-priority model
        /// per ChunkBy(100) chunk. Enqueuing stops once cancellation is requested, and chunks
        /// already queued stay queued. A null list does nothing.
        /// </summary>
        public Task UpdateShortImagesMetadataIfNeededAsync(IEnumerable<IDAMImageModel> imageModels, ICatalogNodeModel catalogNodeModel)
        {
            return Task.Run(() =>
                            {
                                if (imageModels?.Where(_exivUpdateModel.GetIsShortMetadataUpdateNeeded).Count() > 0)
                                {
                                    foreach (IEnumerable<IDAMImageModel> chunk in imageModels.ChunkBy(100))
                                    {
                                        if (_cancellationTokenSource.IsCancellationRequested)
                                        {
                                            return;
                                        }

                                        var model = new UpdateImageMetadataModel(chunk.ToList(), _exivUpdateModel, SubPriorityEnum.Low, _cancellationTokenSource.Token, catalogNodeModel);
                                        _importingQueueModel.EnqueueUpdateMetadataLow(model);
                                    }
                                }
                            });
        }

        public void AddImages(List<Action> actions, bool highPriority)
        {
            if (highPriority)
            {
                _importingQueueModel.EnqueueImagesImportHigh(actions);
            }
            else
            {
                _importingQueueModel.EnqueueImagesImportLow(actions);
            }
        }

        /// <summary>
        /// The source is cancelled but kept, so later calls see it as cancelled until StartUpdate
        /// replaces it.
        /// </summary>
        public void StopUpdate()
        {
            _cancellationTokenSource?.Cancel();
            _importingQueueModel.Stop();
        }

        /// <summary>
        /// The old source is cancelled before it is replaced, so work still holding its token
        /// stops.
        /// </summary>
        public void StartUpdate()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            _importingQueueModel.Restart();
        }

        /// <summary>
        /// Videos, images that need no short update, and calls made after cancellation skip the
        /// queue and run afterUpdate at once, so the callback is raised in those cases too.
        /// Otherwise the single image goes on the high queue with Medium sub-priority. It carries
        /// the caller's token instead of the shared one, along with afterUpdate.
        /// </summary>
        public void ForceUpdateShortImagesMetadata(IDAMImageModel imageModel, CancellationToken token, Action afterUpdate)
        {
            if (!imageModel.IsVideo 
             && _exivUpdateModel.GetIsShortMetadataUpdateNeeded(imageModel)
             && !_cancellationTokenSource.IsCancellationRequested)
            {
                var model = new UpdateImageMetadataModel(imageModel.ToSingleItemArray(), _exivUpdateModel, SubPriorityEnum.Medium, token, null, afterUpdate);
                _importingQueueModel.EnqueueUpdateMetadataHigh(model);
            }
            else
            {
                afterUpdate?.Invoke();
            }
        }

        /// <summary>
        /// Synchronous full-metadata fill. If any image has an attributes model that is not fully
        /// filled, every chunk is filled in turn, and cancellation is checked between chunks.
        /// Images without an attributes model do not trigger the fill.
        /// </summary>
        public void UpdateImagesMetadataIfNeeded(IEnumerable<IDAMImageModel> imageModels)
        {
            if (imageModels?.Where(x => x.ImageAttributesModel != null && !x.ImageAttributesModel.IsFullFilled).Count() > 0)
            {
                foreach (IEnumerable<IDAMImageModel> chunk in imageModels.ChunkBy(100))
                {
                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    _exivUpdateModel.FillImagesMetadata(chunk.ToList());
                }
            }
        }

        /// <summary>
        /// Reloads metadata when the short metadata is invalid, then fills full metadata when the
        /// attributes model exists and is not fully filled. Both steps can run for the same image.
        /// </summary>
        public void UpdateImageMetadataIfNeeded(IDAMImageModel imageModel)
        {
            if (imageModel == null || _cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            ImageAttributesModel attributesModel = imageModel.ImageAttributesModel;
            if (_exivUpdateModel.GetShortMetadataIsInvalid(imageModel))
            {
                _exivUpdateModel.ReloadImageMetadata(imageModel);
            }

            if (attributesModel != null && !attributesModel.IsFullFilled)
            {
                _exivUpdateModel.FillImageMetadata(imageModel);
            }
        }

        private void RaiseImportFinished()
        {
            ImportFinished?.Invoke();
        }
    }
}
