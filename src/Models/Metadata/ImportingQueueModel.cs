/*
 * Runs one background worker that drains queued import actions and metadata-refresh jobs, gathers
 * their results, and writes metadata to the database in batches. Producers call the Enqueue
 * methods from any thread, and each enqueue signals a ManualResetEventSlim so the worker wakes at
 * once instead of waiting out its idle timeout. Each refresh job fills its own result lists
 * through MetadataModel. Those results are then moved into the shared _updateMetadata and
 * _imagesToRemove queues, which WriteToDb passes to MetadataModel.UpdateImages once enough has
 * piled up or the count stops changing. Stop clears every queue and ends the loop, and Restart
 * then starts a new worker.
 */
using Sydalin.DAM.Core.Interfaces.Managers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Helpers;

namespace Sydalin.DAM.Core.Models.Metadata
{
    public class ImportingQueueModel : IRestartable
    {
        private readonly ConcurrentQueue<UpdateImageMetadataModel> _queueModelsLowPriority;
        private readonly ConcurrentQueue<UpdateImageMetadataModel> _queueModelsHighPriority;
        private readonly ConcurrentQueue<Action> _queueImportImagesLowPriority;
        private readonly ConcurrentQueue<Action> _queueImportImagesHighPriority;
        public ConcurrentQueue<UpdateMetadataArg> _addImages;
        /// <summary>
        /// Longest wait per loop pass, so with no enqueues the worker still re-checks its state and
        /// the write trigger about five times a second.
        /// </summary>
        private readonly TimeSpan _idleSpinTimeout = TimeSpan.FromMilliseconds(200);
        private readonly ManualResetEventSlim _resetEvent;
        private readonly IImagesManager _imagesManager;
        private readonly MetadataModel _exivUpdateModel;
        public event Action ImportFinished;
        /// <summary>
        /// More than this many pending metadata items makes WriteToDb write even while the count is
        /// still growing.
        /// </summary>
        private readonly int _updateToDbCount = 300;
        public ConcurrentQueue<UpdateMetadataArg> _updateMetadata;
        public ConcurrentQueue<Models.IDAMImageModel> _imagesToRemove;
        /// <summary>
        /// Pending count seen by the previous WriteToDb call; an unchanged nonzero count means the
        /// producers have gone quiet.
        /// </summary>
        public int _previousImageCount;
        public bool IsRunning { get; private set; }
        /// <summary>
        /// Volatile so that a loop started by an earlier InitTask sees its replacement and exits.
        /// </summary>
        private volatile Task _worker;

      
        public ImportingQueueModel(IImagesManager imagesManager, MetadataModel exivUpdateModel)
        {
            _queueModelsLowPriority = new ConcurrentQueue<UpdateImageMetadataModel>();
            _queueModelsHighPriority = new ConcurrentQueue<UpdateImageMetadataModel>();
            _queueImportImagesLowPriority = new ConcurrentQueue<Action>();
            _queueImportImagesHighPriority = new ConcurrentQueue<Action>();

            _resetEvent = new ManualResetEventSlim();
            _imagesManager = imagesManager;
            _exivUpdateModel = exivUpdateModel;
            _updateMetadata = new ConcurrentQueue<UpdateMetadataArg>();
            _imagesToRemove = new ConcurrentQueue<Models.IDAMImageModel>();
            InitTask();
        }


        public void EnqueueUpdateMetadataLow(UpdateImageMetadataModel model)
        {
            _queueModelsLowPriority.Enqueue(model);
            _resetEvent.Set();
        }

        public void EnqueueUpdateMetadataHigh(UpdateImageMetadataModel model)
        {
            _queueModelsHighPriority.Enqueue(model);
            _resetEvent.Set();
        }

        public void EnqueueImagesImportHigh(List<Action> actions)
        {
            foreach (var action in actions)
            {
                _queueImportImagesHighPriority.Enqueue(action);
            }
            _resetEvent.Set();
        }

        public void EnqueueImagesImportLow(List<Action> actions)
        {
            foreach (var action in actions)
            {
                _queueImportImagesLowPriority.Enqueue(action);
            }
            _resetEvent.Set();
        }

        public void Stop()
        {
            // IsRunning is cleared first so the worker and any WriteToDb in progress stop
            // draining; Set wakes the worker so it sees the flag at once.
            IsRunning = false;
            _resetEvent.Set();
            while (_updateMetadata.TryDequeue(out _))
            {
            }

            while (_imagesToRemove.TryDequeue(out _))
            {
            }

                while (_queueImportImagesHighPriority.TryDequeue(out _))
            {
            }

            while (_queueImportImagesLowPriority.TryDequeue(out _))
            {
            }

            while (_queueModelsLowPriority.TryDequeue(out _))
            {
            }
            while (_queueModelsHighPriority.TryDequeue(out _))
            {
            }
            _resetEvent.Reset();
        }

        public void Restart()
        {
            Stop();
            // InitTask sets IsRunning true again and replaces _worker, so any old loop still
            // running exits on its task-id check.
            InitTask();
        }

        private void InitTask()
        {
            IsRunning = true;
            var worker = new Task(UpdateImagesEvents, CancellationToken.None, TaskCreationOptions.LongRunning);
            _worker = worker;
            worker.Start(TaskScheduler.Default);
        }

        private void UpdateImagesEvents()
        {
            // IsRunning ends the loop after Stop; the id comparison ends a superseded loop after
            // Restart has already set IsRunning back to true.
            while (IsRunning && Task.CurrentId == _worker.Id)
            {
                _resetEvent.Wait(_idleSpinTimeout);
                // The event stays signaled until it is reset, so it is cleared before the pass; an
                // enqueue during the pass sets it again and the next Wait returns at once.
                _resetEvent.Reset();

                if (IsRunning && Task.CurrentId == _worker.Id)
                {
                    ExecuteOperations();
                }
            }
        }

        private void ExecuteOperations()
        {
            // Queued import actions all run first. Of the metadata models, all high-priority items
            // are processed on every pass; low priority gets at most one item per pass, and only
            // while no folders are importing.
            while (_queueImportImagesHighPriority.TryDequeue(out Action importHigh))
            {
                importHigh?.Invoke();
            }

            while (_queueImportImagesLowPriority.TryDequeue(out Action importLow))
            {
                importLow?.Invoke();
            }

            while (_queueModelsHighPriority.TryDequeue(out UpdateImageMetadataModel model))
            {
                UpdateMetadata(model);
            }

            // WriteToDb is also skipped while folders import, so refresh results pile up in the
            // shared queues until importing ends.
            if (!_imagesManager.IsFoldersImporting)
            {
                if (_queueModelsLowPriority.TryDequeue(out UpdateImageMetadataModel modelLow))
                {
                    UpdateMetadata(modelLow);
                }

                WriteToDb();
            }
        }
        
        private void UpdateMetadata(UpdateImageMetadataModel model)
        {
            if (model != null)
            {
                model.UpdateExiv();

                // Checked again after the fill, so metadata read for a job that was cancelled or
                // whose node was removed meanwhile is dropped, while the images to remove are
                // still forwarded.
                if (!model.Token.IsCancellationRequested && model.CanUpdate())
                {
                    model.ImageExifs.ForEach(image =>
                    {
                        _updateMetadata.Enqueue(image);
                    });
                }

                model.ImagesToRemove.ForEach(image =>
                {
                    _imagesToRemove.Enqueue(image);
                });
            }
        }

        private void WriteToDb()
        {
            var count = _updateMetadata.Count;

            // Example: a call sees 120 pending items with _previousImageCount 0 and writes
            // nothing; if the next call again sees 120, the batch is written, and 301 pending
            // items are written at once.
            if (count > _updateToDbCount || (_previousImageCount == count && count != 0))
            {
                var imageExifs = new List<UpdateMetadataArg>();
                var imagesToRemove = new List<Models.IDAMImageModel>();


                // Draining stops after Stop or at the first item whose catalog node has been
                // removed; items behind it stay queued for a later call.
                while (_updateMetadata.TryDequeue(out var item) && IsRunning && item.CanUpdate())
                {
                    imageExifs.Add(item);
                }

                while (_imagesToRemove.TryDequeue(out var item) && IsRunning)
                {
                    imagesToRemove.Add(item);
                }

                if (IsRunning)
                {
                    _exivUpdateModel.UpdateImages(imageExifs, imagesToRemove, SubPriorityEnum.QueryBackgroundTask);
                }
            }

            // Recorded on every call, writes included, so the stability check compares consecutive
            // calls made while no folders are importing.
            _previousImageCount = count;
        }
    }
}
