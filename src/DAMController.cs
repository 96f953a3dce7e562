/*
 * Relays catalog and child-collection notifications to subscribers through three events, which
 * outside code can raise only through the Invoke methods. Child-collection updates are queued on
 * the injected task manager at high priority. The two catalog events fire at once on the caller's
 * thread.
 */
using System;
using System.Collections.Generic;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using DBCoreWinWrapper;
using Unity;

namespace Sydalin.DAM.Core
{
    public class DAMController
    {
        private readonly ITaskManager _taskManager;

        public event Action<string> CatalogChanged;
        public event Action CatalogChangingStarted;
        public event Action<long, List<DBFilterWrapper>> ChildCollectionsUpdated;

        [InjectionConstructor]
        public DAMController(ITaskManager taskManager)
        {
            _taskManager = taskManager.OrThrowIfNull(nameof(taskManager));
        }

        public void ChildCollectionsGottenInvoke(long parentId, List<DBFilterWrapper> childCollections)
        {
            // The handler runs later, whenever the task manager executes it; the list is captured
            // by reference, so any change made to it before then is visible to subscribers.
            _taskManager.Schedule(
                () => ChildCollectionsUpdated?.Invoke(parentId, childCollections),
                PriorityEnum.High,
                SubPriorityEnum.VeryHigh
            );
        }

        public void CatalogChangedInvoke(string catalogPath)
        {
            // With no subscribers the null-conditional call does nothing.
            CatalogChanged?.Invoke(catalogPath);
        }

        public void CatalogChangingStartedInvoke()
        {
            CatalogChangingStarted?.Invoke();
        }
    }
}
