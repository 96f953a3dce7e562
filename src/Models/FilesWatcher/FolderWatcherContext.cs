using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.Models.FilesWatcher.FileEvents;

namespace Sydalin.DAM.Core.Models.FilesWatcher
{
    /// <summary>
    /// Queues file events and raises them one at a time on a single long-running background task.
    /// </summary>
    public class FolderWatcherContext : IRestartable
    {
        private readonly ConcurrentQueue<IFileEvent> _events;
        private readonly ManualResetEventSlim _resetEvent;
        private readonly object _sync = new object();
        private readonly TimeSpan _idleSpinTimeout = TimeSpan.FromMilliseconds(300);

        public bool IsRunning { get; private set; }
        private volatile Task _worker;

        public FolderWatcherContext()
        {
            _events = new ConcurrentQueue<IFileEvent>();
            _resetEvent = new ManualResetEventSlim();
            InitTask();
        }

        public void EnqueueEvent(IFileEvent fileEvent)
        {
            // Enqueueing and signalling happen under the same lock the sender holds while it
            // drains the queue, so an event can't slip in between draining and resetting the
            // signal.
            lock (_sync)
            {
                _events.Enqueue(fileEvent);
                _resetEvent.Set();
            }
        }

        public void Stop()
        {
            lock (_sync)
            {
                if (IsRunning == false)
                {
                    return;
                }

                // Pending events are thrown away, not raised.
                _resetEvent.Set();
                while (_events.TryDequeue(out var _)) ;
                _resetEvent.Reset();

                IsRunning = false;
            }
        }

        public void Restart()
        {
            Stop();
            // The old loop quits on its next check, since it is no longer the current worker,
            // and a new sender task is started.
            InitTask();
        }

        private void InitTask()
        {
            IsRunning = true;
            var worker = new Task(SendEvents, TaskCreationOptions.LongRunning);
            _worker = worker;
            worker.Start();
        }

        private void SendEvents()
        {
            while (IsRunning && Task.CurrentId == _worker.Id)
            {
                // The wait times out after 300 ms so the loop rechecks IsRunning; it waits outside
                // the lock, so the watcher callbacks can queue and signal meanwhile.
                if (_resetEvent.Wait(_idleSpinTimeout) == false || IsRunning == false)
                {
                    continue;
                }

                lock (_sync)
                {
                    _resetEvent.Reset();
                    ExecuteOperations();
                }
            }
        }

        private void ExecuteOperations()
        {
            while (_events.TryDequeue(out var fileEvent))
            {
                // A handler that throws is logged, so the sender goes on with the next event.
                try
                {
                    fileEvent.RaiseEvent();
                }
                catch (Exception e)
                {
                    Log.Warning(e);
                }
            }
        }
    }
}
