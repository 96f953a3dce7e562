// Stand-in for Sydalin.Core.Documents.SydalinImageDocument (outside editor): plain stand-in, an editor document that keeps the managers, services and image the library sets and reads back.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.Image;
using Common.Core.Processing;
using Common.Core.Services;
using MiplWrapper;

namespace Sydalin.Core.Documents
{
    public class SydalinImageDocument : ISydalinImageDocument
    {
        public SydalinImageDocument(string guid, ProcessingManager processingManager, ImageStorage imageStorage)
            : this(guid, processingManager, imageStorage, CancellationToken.None)
        {
        }

        public SydalinImageDocument(string guid, ProcessingManager processingManager, ImageStorage imageStorage, CancellationToken cancellationToken)
        {
            Guid = guid;
            ProcessingManager = processingManager;
            ImageStorage = imageStorage;
            CancellationToken = cancellationToken;
            NumberGeneratorService = new NumberGeneratorService();
        }

        public event EventHandler DocumentCleaned;

        public string Guid { get; }

        public string Name { get; set; }

        public string ImagePath { get; private set; }

        public CancellationToken CancellationToken { get; }

        public bool IsDocumentCleaned { get; private set; }

        public ProcessingManager ProcessingManager { get; private set; }

        public ImageStorage ImageStorage { get; private set; }

        public INumberGeneratorService NumberGeneratorService { get; }

        public ICacheManager CacheManager { get; set; }

        public HistoryManager HistoryManager { get; set; }

        public IHistoryService HistoryService { get; set; }

        public ILayersManager LayersManager { get; set; }

        public MoveManager MoveManager { get; set; }

        public IExportManager ExportManager { get; set; }

        public MaskManager MaskManager { get; set; }

        public CropManager CropManager { get; set; }

        public CloneAndStampManager CloneAndStampManager { get; set; }

        public EraseManager EraseManager { get; set; }

        public PickerManager PickerManager { get; set; }

        public FlipRotateImageManager FlipRotateImageManager { get; set; }

        public IWorkspacesManager WorkspacesManager { get; set; }

        public IFlipRotateImageService FlipRotateImageService { get; set; }

        public FiltersService FiltersService { get; set; }

        public ILayersService LayersService { get; set; }

        public IMasksService MasksService { get; set; }

        public CloneAndStampService CloneAndStampService { get; set; }

        public EraseService EraseService { get; set; }

        public PickerService PickerService { get; set; }

        public WorkspacesService WorkspacesService { get; set; }

        public CropService CropService { get; set; }

        public IDocumentInfo DocumentInfo { get; set; }

        public ISerializeSpecific SerializeSpecific { get; set; }

        public ILayer CurrentLayer { get; set; }

        public ILayout CurrentLayout { get; set; }

        IProcessingManager IImageDocument.ProcessingManager => ProcessingManager;

        IImageStorage IImageDocument.ImageStorage => ImageStorage;

        /// <summary>
        /// Keeps where the image came from; rendering it is the editor's.
        /// </summary>
        public Task LoadImageFromDocumentAsync(IRenderManager renderManager, CancellationToken cancellationToken, IMiplImage image,
            ImageInfo imageInfo, FileInfo fileInfo)
        {
            ImagePath = fileInfo?.FullName;
            Name = fileInfo?.Name;
            return Task.CompletedTask;
        }

        public void SetSaveCheckPoint()
        {
        }

        public void CleanDocument()
        {
            if (IsDocumentCleaned)
            {
                return;
            }

            IsDocumentCleaned = true;
            DocumentCleaned?.Invoke(this, EventArgs.Empty);
        }
    }
}
