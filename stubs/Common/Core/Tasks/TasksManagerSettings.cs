// Stand-in for Common.Core.Tasks (outside editor framework): working replacement, settings of a TaskManager worker group.
using Common.Infrastructure.Enums;

namespace Common.Core.Tasks
{
    /// <summary>
    /// One worker group of a TaskManager: tasks of TaskPriority run on up to MaxThreadsCount
    /// threads, of which ResidentThreadsCount stay alive while idle.
    /// </summary>
    public class TasksManagerSettings
    {
        public int MaxThreadsCount { get; set; }

        public int ResidentThreadsCount { get; set; }

        public PriorityEnum TaskPriority { get; set; }
    }
}
