/*
 * Implements IImageDocument as a minimal document that wraps an already loaded image for export,
 * together with the processing manager, cache manager and image storage supplied at construction.
 * Most service and manager properties are plain settable slots that stay null unless a caller
 * assigns them; the constructor itself sets up only a number generator, the processing data and an
 * empty layer list. The document always reports no unsaved changes. CleanDocument disposes the
 * processing manager, the original image and every layer and drops the references, so the document
 * cannot be used after it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Core.Models.Layers;
using Common.Core.Processing;
using Common.Core.Services;
using Common.Infrastructure.Extensions;
using MiplWrapper;

namespace Sydalin.DAM.Core.Documents
{
    internal class ExportDocument : IImageDocument
    {
        /// <summary>
        /// The creator's token, exposed as-is through CancellationToken; no token source is created
        /// here, so cancellation can only come from outside.
        /// </summary>
        private readonly CancellationToken _externalCancellationToken;

        public string ImagePath { get; private set; }
        public string Name { get; set; }
        /// <summary>
        /// A new GUID string for each instance, fixed for the document's lifetime.
        /// </summary>
        public string Guid { get; } = System.Guid.NewGuid().ToString();

        public int LastSavedHistoryStep { get; set; }

        public HistoryManager HistoryManager { get; set; }

        public CloneAndStampManager CloneAndStampManager { get; set; }

        public EraseManager EraseManager { get; set; }

        public IWorkspacesManager WorkspacesManager { get; set; }

        public INumberGeneratorService NumberGeneratorService { get; }

        public IDocumentInfo DocumentInfo { get; set; }

        public IImageStorage ImageStorage { get; private set; }

        public ISerializeSpecific SerializeSpecific { get; set; }

        public FiltersService FiltersService { get; set; }

        public ILayersService LayersService { get; set; }

        public IMasksService MasksService { get; set; }

        public IFlipRotateImageService FlipRotateImageService { get; set; }

        public CloneAndStampService CloneAndStampService { get; set; }

        public EraseService EraseService { get; set; }

        public CropService CropService { get; set; }

        public PickerService PickerService { get; set; }

        public ILayersManager LayersManager { get; set; }

        public CropManager CropManager { get; set; }

        public IExportManager ExportManager { get; set; }

        public MaskManager MaskManager { get; set; }

        public PickerManager PickerManager { get; set; }

        public IHistoryService HistoryService { get; set; }

        public ICacheManager CacheManager { get; set; }

        public FlipRotateImageManager FlipRotateImageManager { get; set; }

        public WorkspacesService WorkspacesService { get; set; }

        public CancellationToken CancellationToken => _externalCancellationToken;

        public IProcessingManager ProcessingManager { get; private set; }

        public ProcessingDocumentData ProcessingDocumentData { get; }

        public ILayer CurrentLayer { get; set; }

        public List<ILayer> Layers { get; set; }

        /// <summary>
        /// Disposed and set to null by CleanDocument.
        /// </summary>
        public IMiplImage Original { get; private set; }

        public ILayout CurrentLayout { get; set; }

        public IFilterDTO CurrentFilter { get; set; }

        /// <summary>
        /// A null image, processing manager, cache manager or storage throws through OrThrowIfNull
        /// before the remaining members are set.
        /// </summary>
        public ExportDocument(IMiplImage image, IProcessingManager processingManager, ICacheManager cacheManager, IImageStorage imageStorage, CancellationToken cancellationToken)
        {
            Original = image.OrThrowIfNull(nameof(image));
            ProcessingManager = processingManager.OrThrowIfNull(nameof(processingManager));
            CacheManager = cacheManager.OrThrowIfNull(nameof(cacheManager));
            ImageStorage = imageStorage.OrThrowIfNull(nameof(imageStorage));
            _externalCancellationToken = cancellationToken;
            // Created here rather than passed in, so each export document has its own generator
            // and processing data.
            NumberGeneratorService = new NumberGeneratorService();
            ProcessingDocumentData = new ProcessingDocumentData();
            Layers = new List<ILayer>();
        }

        /// <summary>
        /// Disposes the processing manager first, then drops the storage and cache references, then
        /// disposes the original image and the layers. Original is null after this runs, so calling
        /// it a second time fails at Original.Dispose().
        /// </summary>
        public void CleanDocument()
        {
            ProcessingManager?.Dispose();
            ProcessingManager = null;

            ImageStorage = null;

            CacheManager = null;

            Original.Dispose();
            Original = null;

            // Each layer is disposed before the list is cleared.
            foreach (var layer in Layers)
            {
                layer.Dispose();
            }

            Layers.Clear();
        }

        public bool GetUnsavedChangesPresent()
        {
            // No changes in Export Document.
            return false;
        }

        /// <summary>
        /// Left empty: with no unsaved changes there is no checkpoint to record.
        /// </summary>
        public void SetSaveCheckPoint()
        {
        }
    }
}
