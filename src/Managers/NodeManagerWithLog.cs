/*
 * Times each catalog-to-file-system synchronization pass of the inherited node manager. Only the
 * start of a pass is overridden: it is queued on the task manager at top priority and middle
 * sub-priority, wrapped in a performance logger. The logger comes from the factory rather than
 * from the constructor arguments.
 */
using System.Collections.Generic;
using System.Threading;
using Common.Core.Interfaces;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;
using Prism.Events;
using Unity;

namespace Sydalin.DAM.Core.Managers
{
    public class NodeManagerWithLog : NodeManager
    {
        private readonly ITaskManager _taskManager;
        private readonly IPerformanceLogger _logger;
        /// <summary>
        /// This is the label under which the performance logger records the duration of each
        /// synchronization run.
        /// </summary>
        private const string SyncCatalogAndFileSystemDataPhaseString = "SyncCatalogAndFileSystemData";

        /// <summary>
        /// The property is redeclared with new and marked for property injection, so the container
        /// fills it on this type. Both accessors pass straight through to the base property, so
        /// base code sees the injected value.
        /// </summary>
        [Dependency]
        public new IEventMediatorContainer MediatorContainer
        {
            get => base.MediatorContainer;
            set => base.MediatorContainer = value;
        }

        public NodeManagerWithLog(IDBManager dbManager,
            DAMStorage storage,
            FileSystemManager fileSystemManager,
            IPathManager pathManager,
            ITaskManager taskManager,
            IFilePathsModel blackListManager,
            IImagesManager imagesManager,
            IBackupManager backupManager,
            IIgnorePathsProvider ignorePathsProvider,
            DAMController damController,
            ImportManager importManager,
            ImportForQuickEditsManager importForQuickEditsManager,
            ISmartFilterNameConverter smartFilterNameConverter,
            Common.Infrastructure.ApplicationEnvironment.IDispatcher dispatcher,
            IEventAggregator eventAggregator) : base(dbManager, storage, fileSystemManager, pathManager, taskManager, blackListManager, imagesManager, backupManager, ignorePathsProvider, damController,
            importManager, importForQuickEditsManager, smartFilterNameConverter, dispatcher, eventAggregator)
        {
            _taskManager = taskManager.OrThrowIfNull(nameof(taskManager));
            _logger = LoggersFactory.CreatePerformanceLogger();
        }

        protected override void StartSynchronizeCatalogAndFileSystemData(List<FolderNodeModel> folderModels, CancellationToken cancellationToken)
        {
            // The lambda is queued, not run, so this returns at once. Timing covers only the
            // synchronization, once the task manager executes it with the captured list and token.
            _taskManager.Schedule(() => _logger.LogExecutionTime(
                () => SynchronizeCatalogAndFileSystemData(folderModels, cancellationToken), SyncCatalogAndFileSystemDataPhaseString), PriorityEnum.Top, SubPriorityEnum.Middle);
        }
    }
}
