/*
 * Times the shared import under the phase name AddRefFolder. The override replaces the base
 * virtual, so both parameter-list overloads and the progress runs of FolderImporter are measured,
 * while the organizer-based AddNewFolderAsync is not. The logger is created once per instance.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.DataModels.Abstract;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;
using Prism.Events;

namespace Sydalin.DAM.Core.Models.Import
{
    /// <summary>
    /// Imports image folder and adds it as root to a root folder 
    /// </summary>
    public class FolderImporterWithLog : FolderImporter
    {
        private const string AddRefFolderPhaseString = "AddRefFolder";

        private readonly IPerformanceLogger _logger;

        public FolderImporterWithLog(INodeManager nodeManager, 
            IImagesManager imagesManager, 
            FileSystemManager fileSystemManager, 
            IExifLoader exifLoader,
            DAMStorage storage,
            IEventAggregator eventAggregator) 
            : base(nodeManager, imagesManager, fileSystemManager, exifLoader, storage, eventAggregator)
        {
            _logger = LoggersFactory.CreatePerformanceLogger();
        }

        protected override async Task<FolderNodeModel> AddNewFolderAsync(System.Collections.Generic.IEnumerable<AddFolderParameters> parameters, CancellationToken token, ProgressReporter progressReporter)
        {
            // Calls AddNewFolderBase, the same work the base virtual does, inside the logger's
            // timed call under the phase name above.
            return await _logger.LogExecutionTimeAsync(() => AddNewFolderBase(parameters, token, progressReporter), AddRefFolderPhaseString);
        }
    }
}
