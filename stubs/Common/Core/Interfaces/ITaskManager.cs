// Stand-in for Common.Core.Interfaces.ITaskManager (outside editor framework): working replacement, see Common.Core.Managers.TaskManager.
using System;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces
{
    public interface ITaskManager
    {
        void Schedule(Action action, PriorityEnum priority, SubPriorityEnum subPriority);

        /// <summary>Schedules under a key; a queued action with the same key is replaced.</summary>
        void Schedule(string key, Action action, PriorityEnum priority, SubPriorityEnum subPriority);

        Task ScheduleAsync(Action action, PriorityEnum priority, SubPriorityEnum subPriority);

        /// <summary>Returns false when no action with the key is waiting in the queue.</summary>
        bool ChangeOperationSubPriority(string key, SubPriorityEnum subPriority);

        void ClearQueue(PriorityEnum priority);

        void Stop();

        void Restart();
    }
}
