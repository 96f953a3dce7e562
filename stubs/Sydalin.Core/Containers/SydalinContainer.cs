// Stand-in for Sydalin.Core.Containers.SydalinContainer (outside editor host): plain stand-in, the editor's document container: keeps its services, managers and current document.
using System;
using System.Threading;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Models.Image;
using Common.Core.Processing;
using Common.Core.Containers;
using Common.Infrastructure.ApplicationEnvironment;
using Sydalin.Core.Documents;
using Sydalin.Core.Managers;
using Sydalin.Core.Storages;
using Unity;

namespace Sydalin.Core.Containers
{
    public abstract class SydalinContainer
    {
        protected SydalinContainer(IUIController uiController, IDispatcher dispatcher, ITaskManager taskManager,
            IFiltersInfo filtersInfo, IWorkspacesList workspacesList, IHistoryStepNamesProvider historyStepNamesProvider,
            IHistoryStateLoader historyStateLoader)
        {
            UIController = uiController;
            UIDispatcher = dispatcher;
            TaskManager = taskManager;
            HistoryStepNamesProvider = historyStepNamesProvider;
        }

        /// <summary>
        /// The extension of the editor's document files.
        /// </summary>
        public static string DocumentExtension => ".sydoc";

        public IUIController UIController { get; }

        public IDispatcher UIDispatcher { get; }

        public ITaskManager TaskManager { get; }

        public IHistoryStepNamesProvider HistoryStepNamesProvider { get; }

        public IOperationManager OperationManager { get; set; }

        public IRenderManager RenderManager { get; set; }

        public SydalinLoadManager LoadManager { get; set; }

        public SydalinStorage SydalinStorage { get; private set; }

        public IDeserializeSpecific<ISydalinImageDocument> DeserializeSpecific { get; private set; }

        public ISydalinImageDocument CurrentImageDocument => SydalinStorage?.CurrentImageDocument;

        /// <summary>
        /// Takes the storage and the image loader the host registered.
        /// </summary>
        protected void InitManagers()
        {
            SydalinStorage = IOContainer.Instance.Resolve<SydalinStorage>();
            DeserializeSpecific = new SydalinDeserializeSpecific(IOContainer.Instance.Resolve<IImageLoader>());
        }

        public virtual ISydalinImageDocument CreateBlankDocument(string guid, CancellationToken cancellationToken)
        {
            var processingManager = new ProcessingManager(AppStorages.AppSettings.ProcessingSettings);
            var document = new SydalinImageDocument(guid, processingManager, new ImageStorage { ImageState = RenderManager.ImageState }, cancellationToken);
            document.DocumentCleaned += OnDocumentCleaned;
            return document;
        }

        public virtual ISydalinImageDocument CreateBlankDocument(string guid)
        {
            return CreateBlankDocument(guid, CancellationToken.None);
        }

        public void SetCurrentDocument(ISydalinImageDocument document)
        {
            SydalinStorage.CurrentImageDocument = document;
        }

        /// <summary>
        /// Cleans a document that is given up (a failed or cancelled load).
        /// </summary>
        public void PrepareCleanDocument(ISydalinImageDocument document)
        {
            (document as SydalinImageDocument)?.CleanDocument();
        }

        protected void OnDocumentCleaned(object sender, EventArgs e)
        {
            if (sender is SydalinImageDocument document)
            {
                document.DocumentCleaned -= OnDocumentCleaned;
            }
        }
    }
}
