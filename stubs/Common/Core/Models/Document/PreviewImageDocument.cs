// Stand-in for Common.Core.Models.Document (outside editor framework): plain stand-in, a document built on a preview image.
using System;
using System.Threading;
using Common.Core.Interfaces;
using Common.Core.Models.Image;
using MiplWrapper;

namespace Common.Core.Models.Document
{
    public class PreviewImageDocument : IImageDocument, IDisposable
    {
        public PreviewImageDocument(IMiplImage original, IProcessingManager processingManager, ICacheManager cacheManager,
            ImageStorage imageStorage, string guid, CancellationToken cancellationToken)
        {
            Original = original;
            ProcessingManager = processingManager;
            CacheManager = cacheManager;
            ImageStorage = imageStorage;
            CancellationToken = cancellationToken;
        }

        public string Name { get; set; }

        public string ImagePath { get; set; }

        public CancellationToken CancellationToken { get; }

        public IMiplImage Original { get; private set; }

        public ICacheManager CacheManager { get; private set; }

        public IProcessingManager ProcessingManager { get; private set; }

        public IImageStorage ImageStorage { get; private set; }

        public ILayer CurrentLayer { get; set; }

        public ILayout CurrentLayout { get; set; }

        public IExportManager ExportManager { get; set; }

        public IFlipRotateImageService FlipRotateImageService { get; set; }

        public ILayersManager LayersManager { get; set; }

        public IMasksService MasksService { get; set; }

        public void SetSaveCheckPoint()
        {
        }

        public void CleanDocument()
        {
            Dispose();
        }

        /// <summary>Releases the processing manager and the preview image.</summary>
        public void Dispose()
        {
            ProcessingManager?.Dispose();
            ProcessingManager = null;
            Original?.Dispose();
            Original = null;
            CacheManager = null;
            ImageStorage = null;
        }
    }
}
