// Stand-in for Common.Core.Managers.TaskManager (outside editor framework): working replacement, a priority queue served by worker threads.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Core.Managers
{
    /// <summary>
    /// Runs actions on worker threads, most urgent first: by priority, then sub-priority (a lower
    /// value is more urgent), then in scheduling order. Each settings entry is a worker group;
    /// an action goes to the group whose TaskPriority is nearest to its priority.
    /// </summary>
    public class TaskManager : ITaskManager
    {
        private static readonly TimeSpan IdleThreadLifetime = TimeSpan.FromSeconds(5);

        private readonly object _lock = new object();
        private readonly List<WorkerGroup> _groups;
        private readonly Dictionary<string, QueuedAction> _keyedActions = new Dictionary<string, QueuedAction>();
        private readonly ConcurrentDictionary<int, byte> _threadIds = new ConcurrentDictionary<int, byte>();
        private long _sequence;
        private int _generation;
        private bool _isRunning;

        public TaskManager()
            : this(new List<TasksManagerSettings>
            {
                new TasksManagerSettings
                {
                    MaxThreadsCount = Environment.ProcessorCount,
                    ResidentThreadsCount = 1,
                    TaskPriority = PriorityEnum.Medium
                }
            })
        {
        }

        public TaskManager(List<TasksManagerSettings> settings)
        {
            _groups = settings.Select(s => new WorkerGroup(s)).ToList();
            Restart();
        }

        /// <summary>Managed thread ids of the worker threads alive now.</summary>
        public ICollection<int> Ids => _threadIds.Keys;

        public void Schedule(Action action, PriorityEnum priority, SubPriorityEnum subPriority)
        {
            Enqueue(null, () => Run(action), null, priority, subPriority);
        }

        public void Schedule(string key, Action action, PriorityEnum priority, SubPriorityEnum subPriority)
        {
            Enqueue(key, () => Run(action), null, priority, subPriority);
        }

        public Task ScheduleAsync(Action action, PriorityEnum priority, SubPriorityEnum subPriority)
        {
            return ScheduleAsync(() =>
            {
                action();
                return true;
            }, priority, subPriority);
        }

        public Task<T> ScheduleAsync<T>(Func<T> function, PriorityEnum priority, SubPriorityEnum subPriority)
        {
            var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Enqueue(null, () =>
            {
                try
                {
                    completion.TrySetResult(function());
                }
                catch (Exception exception)
                {
                    completion.TrySetException(exception);
                }
            }, () => completion.TrySetCanceled(), priority, subPriority);
            return completion.Task;
        }

        public bool ChangeOperationSubPriority(string key, SubPriorityEnum subPriority)
        {
            lock (_lock)
            {
                if (key == null || !_keyedActions.TryGetValue(key, out var queued))
                {
                    return false;
                }

                queued.Group.Queue.Remove(queued);
                queued.SubPriority = subPriority;
                queued.Group.Queue.Add(queued);
                return true;
            }
        }

        public void ClearQueue(PriorityEnum priority)
        {
            var cleared = new List<QueuedAction>();
            lock (_lock)
            {
                foreach (var group in _groups)
                {
                    cleared.AddRange(group.Queue.Where(q => q.Priority == priority));
                    group.Queue.RemoveWhere(q => q.Priority == priority);
                }

                foreach (var queued in cleared.Where(q => q.Key != null))
                {
                    _keyedActions.Remove(queued.Key);
                }
            }

            Cancel(cleared);
        }

        /// <summary>
        /// Workers end after their current action; queued actions wait for Restart.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                _isRunning = false;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Drops everything queued before the call (awaited ones are cancelled) and starts a new
        /// set of workers.
        /// </summary>
        public void Restart()
        {
            var cleared = new List<QueuedAction>();
            lock (_lock)
            {
                foreach (var group in _groups)
                {
                    cleared.AddRange(group.Queue);
                    group.Queue.Clear();
                }

                _keyedActions.Clear();
                _generation++;
                _isRunning = true;
                Monitor.PulseAll(_lock);

                foreach (var group in _groups)
                {
                    group.ThreadsCount = 0;
                    group.BusyCount = 0;
                    for (var i = 0; i < Math.Max(1, group.Settings.ResidentThreadsCount); i++)
                    {
                        StartWorker(group);
                    }
                }
            }

            Cancel(cleared);
        }

        private void Enqueue(string key, Action body, Action cancel, PriorityEnum priority, SubPriorityEnum subPriority)
        {
            QueuedAction replaced = null;
            lock (_lock)
            {
                var group = GetGroup(priority);
                var queued = new QueuedAction
                {
                    Key = key,
                    Body = body,
                    Cancel = cancel,
                    Priority = priority,
                    SubPriority = subPriority,
                    Sequence = _sequence++,
                    Group = group
                };

                if (key != null)
                {
                    if (_keyedActions.TryGetValue(key, out replaced))
                    {
                        replaced.Group.Queue.Remove(replaced);
                    }

                    _keyedActions[key] = queued;
                }

                group.Queue.Add(queued);

                var idleCount = group.ThreadsCount - group.BusyCount;
                if (_isRunning && idleCount < group.Queue.Count && group.ThreadsCount < Math.Max(1, group.Settings.MaxThreadsCount))
                {
                    StartWorker(group);
                }

                Monitor.PulseAll(_lock);
            }

            if (replaced != null)
            {
                Cancel(new List<QueuedAction> { replaced });
            }
        }

        private WorkerGroup GetGroup(PriorityEnum priority)
        {
            return _groups.OrderBy(g => Math.Abs((int)g.Settings.TaskPriority - (int)priority)).First();
        }

        private void StartWorker(WorkerGroup group)
        {
            group.ThreadsCount++;
            var generation = _generation;
            var thread = new Thread(() => WorkerLoop(group, generation))
            {
                IsBackground = true,
                Name = "TaskManager worker " + group.Settings.TaskPriority
            };
            thread.Start();
        }

        private void WorkerLoop(WorkerGroup group, int generation)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            _threadIds.TryAdd(threadId, 0);
            try
            {
                while (true)
                {
                    QueuedAction queued;
                    lock (_lock)
                    {
                        while (true)
                        {
                            if (!_isRunning || generation != _generation)
                            {
                                return;
                            }

                            if (group.Queue.Count > 0)
                            {
                                break;
                            }

                            if (group.ThreadsCount > group.Settings.ResidentThreadsCount)
                            {
                                if (!Monitor.Wait(_lock, IdleThreadLifetime) && group.Queue.Count == 0)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                Monitor.Wait(_lock);
                            }
                        }

                        queued = group.Queue.Min;
                        group.Queue.Remove(queued);
                        if (queued.Key != null && _keyedActions.TryGetValue(queued.Key, out var current) && current == queued)
                        {
                            _keyedActions.Remove(queued.Key);
                        }

                        group.BusyCount++;
                    }

                    try
                    {
                        queued.Body();
                    }
                    finally
                    {
                        lock (_lock)
                        {
                            if (generation == _generation)
                            {
                                group.BusyCount--;
                            }
                        }
                    }
                }
            }
            finally
            {
                lock (_lock)
                {
                    if (generation == _generation)
                    {
                        group.ThreadsCount--;
                    }
                }

                _threadIds.TryRemove(threadId, out _);
            }
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        private static void Cancel(IEnumerable<QueuedAction> actions)
        {
            foreach (var queued in actions)
            {
                queued.Cancel?.Invoke();
            }
        }

        private class WorkerGroup
        {
            public WorkerGroup(TasksManagerSettings settings)
            {
                Settings = settings;
                Queue = new SortedSet<QueuedAction>(new QueuedActionComparer());
            }

            public TasksManagerSettings Settings { get; }

            public SortedSet<QueuedAction> Queue { get; }

            public int ThreadsCount { get; set; }

            public int BusyCount { get; set; }
        }

        private class QueuedAction
        {
            public string Key { get; set; }

            public Action Body { get; set; }

            public Action Cancel { get; set; }

            public PriorityEnum Priority { get; set; }

            public SubPriorityEnum SubPriority { get; set; }

            public long Sequence { get; set; }

            public WorkerGroup Group { get; set; }
        }

        private class QueuedActionComparer : IComparer<QueuedAction>
        {
            public int Compare(QueuedAction x, QueuedAction y)
            {
                var result = ((int)x.Priority).CompareTo((int)y.Priority);
                if (result == 0)
                {
                    result = ((int)x.SubPriority).CompareTo((int)y.SubPriority);
                }

                return result != 0 ? result : x.Sequence.CompareTo(y.Sequence);
            }
        }
    }
}
