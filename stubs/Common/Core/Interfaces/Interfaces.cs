// Stand-in for Common.Core.Interfaces (outside editor framework): plain stand-in, the editor's document, manager and loader interfaces as src/ uses and implements them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Core.DataModels;
using Common.Core.DataModels.History;
using Common.Core.Images.Base;
using Common.Core.Models.Image;
using Common.Core.Models;
using Common.Core.Operations;
using Common.Core.Operations.Crop;
using Common.Core.Utils;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using PListNet.Nodes;

namespace Common.Core.Interfaces
{
    /// <summary>An editor document.</summary>
    public interface IImageDocument
    {
        string Name { get; }

        string ImagePath { get; }

        CancellationToken CancellationToken { get; }

        ILayer CurrentLayer { get; }

        ILayout CurrentLayout { get; }

        IExportManager ExportManager { get; }

        IFlipRotateImageService FlipRotateImageService { get; }

        IImageStorage ImageStorage { get; }

        ILayersManager LayersManager { get; }

        IMasksService MasksService { get; }

        IProcessingManager ProcessingManager { get; }

        void SetSaveCheckPoint();
    }

    /// <summary>A document of the photo editor.</summary>
    public interface ISydalinImageDocument : IImageDocument
    {
        string Guid { get; }

        bool IsDocumentCleaned { get; }

        ICacheManager CacheManager { get; }

        IHistoryService HistoryService { get; }

        Task LoadImageFromDocumentAsync(IRenderManager renderManager, CancellationToken cancellationToken, IMiplImage image,
            ImageInfo imageInfo, FileInfo fileInfo);
    }

    /// <summary>The files a document refers to: history steps and cached resources.</summary>
    public interface ICacheManager : IDisposable
    {
        void Init();

        string GetNameHistoryStepFile(string stepGuid);

        string GetPathFileByKey(string key);

        string AddInitialImageFileToCache(string filePath);

        void RemoveTempFiles();
    }

    public interface IImageStorage
    {
        ImageInfo ImageInfo { get; set; }

        FlipRotateInfo FlipRotateInfo { get; set; }

        ICropAdjustment CropAdjustment { get; set; }

        void SetImageSize(Size size);

        void UpdateImageSize(FlipRotateInfo flipRotateInfo);
    }

    public interface IProcessingManager : IDisposable
    {
        event Action<IPropagateExceptionEventArgs<IDisposable>> OperationFailed;

        void EnqueueOperationMain(CropOperation operation);

        Task<T> EnqueueOperationMainAsync<T>(PauseOperation<T> operation);
    }

    /// <summary>Processing state handed to a paused operation.</summary>
    public interface IProcessingExtended
    {
        IProcessingImage GetCurrentCroppedImage();
    }

    /// <summary>An image inside the processing pipeline.</summary>
    public interface IProcessingImage
    {
        IResult<BitmapSource> GetImage(ColorContext colorContext, string colorProfile);
    }

    public interface IPropagateExceptionEventArgs<out T>
    {
        string FileName { get; }

        Exception Exception { get; }

        T Model { get; }
    }

    public interface ICommonLayersManager : IDisposable
    {
    }

    public interface ILayersManager : ICommonLayersManager
    {
    }

    public interface ILayer : IDisposable
    {
        string ID { get; }

        bool IsBaseLayer { get; }

        LayerTypeEnum LayerType { get; }
    }

    public interface ILayout
    {
        string ID { get; }

        /// <summary>The layout's mask; null when it has none.</summary>
        object Mask { get; }
    }

    public interface IRenderManager
    {
        ImageState ImageState { get; }

        void ClearRender();

        void UpdateImageStateInfo();

        void RenderImageOriginal();

        void RenderImageCurrent();

        void RenderImageOriginalZoom();

        void RenderImageCurrentZoom();

        void SetStartLoadingImage(string imageGuid);

        void InitRender(IntSize size);

        void SetPreview(RenderImageArgs args);

        RenderedImage GetImageCurrent();

        void GenerateHistogram(IPreviewImage preview);
    }

    public interface IUIController
    {
        void StartDocumentLoad();

        void StopDocumentLoad();
    }

    public interface IHistoryService
    {
        /// <summary>The serialized default (original) step of the document.</summary>
        string DefaultStep { get; }

        Task AddOriginalStepAsync();

        Task UndoAsync(ISydalinImageDocument document, IDeserializeSpecific<ISydalinImageDocument> deserializeSpecific, CancellationToken cancellationToken);

        Task RedoAsync(ISydalinImageDocument document, IDeserializeSpecific<ISydalinImageDocument> deserializeSpecific, CancellationToken cancellationToken);

        Task ToStepAsync(ISydalinImageDocument document, IDeserializeSpecific<ISydalinImageDocument> deserializeSpecific, string stepId, CancellationToken cancellationToken);
    }

    public interface IWorkspacesManager
    {
    }

    public interface IDocumentInfo
    {
    }

    public interface IDocumentManager
    {
    }

    public interface ISerializeSpecific
    {
    }

    public interface INumberGeneratorService
    {
    }

    public interface IEraseSettings
    {
    }

    public interface ILayersService
    {
    }

    public interface IMasksService
    {
        void ClearMask(IImageDocument document, string layoutId);

        void InvertMask(IImageDocument document, string layoutId);

        void FillMask(IImageDocument document, string layoutId);

        void CopyMask(IImageDocument document, string layoutId);

        void PasteMask(IImageDocument document, string layoutId);

        void ShowMask(bool isVisible);
    }

    public interface IFlipRotateImageService
    {
        bool GetCanRotateCW();

        bool GetCanFlip();

        void RotateCW(IImageDocument document);

        void RotateCCW(IImageDocument document);

        void FlipVertical(IImageDocument document);

        void FlipHorizontal(IImageDocument document);

        void ResetFlipRotate(IImageDocument document);
    }

    public interface IVideoFilesHelper
    {
        Size GetVideoSize(string videoPath);

        TimeSpan GetVideoDuration(string videoPath);
    }

    public interface IExportManager
    {
        event Action ExportProsessingFinished;
    }

    /// <summary>What an export needs of one image: its document or file and sizes.</summary>
    public interface IExportInformationProvider : IDisposable
    {
        IImageDocument Document { get; }

        string ExportFileName { get; }

        int OriginalImageWidth { get; }

        int OriginalImageHeight { get; }

        FlipRotateInfo FlipRotateInfo { get; }

        IExportManager GetExportManager();

        ICommonLayersManager GetLayersManager();
    }

    public interface IExportCallback
    {
    }

    public interface IBindManager
    {
    }

    public interface IRestartable
    {
    }

    /// <summary>The black list of files the library skips.</summary>
    public interface IFilePathsModel : IDisposable
    {
        List<FileInfo> GetFilteredImagePaths(string folderPath, HashSet<string> existingImages = null, SearchOption searchOption = SearchOption.TopDirectoryOnly);

        List<string> GetFilteredImagePaths(string[] paths, HashSet<string> existingImages = null);

        List<FileInfo> GetFilteredImagePaths(IEnumerable<FileInfo> fileInfos, HashSet<string> existingImages = null);

        List<string> GetFilteredImagePathsForPlugin(string[] paths);

        List<FileInfo> GetFilteredDocumentPaths(string directoryPath, HashSet<string> existingDocumentPaths = null);
    }

    /// <summary>Opens image files for the editor.</summary>
    public interface IImageLoader
    {
        ImageInfo CreateImageInfo(IMiplImage image, string path, CancellationToken token);

        MiplImageLoadResult OpenImage(string path, string imageGuid, Size size, CancellationToken cancellationToken,
            bool isRawDevelopApply = false, bool isPreview = false, bool isFastRawPreview = false, long loaderId = -1);
    }

    /// <summary>Document-specific steps of loading an editor document.</summary>
    public interface IDeserializeSpecific<T>
    {
    }

    public interface ILoadDocumentResult<out T>
    {
    }

    public interface ILoadManager<T>
    {
        Task<UnpackedDocument> UnpackDocumentAsync(string documentPath, IDocumentManager documentManager, ITaskManager taskManager,
            ICacheManager cacheManager, object documentInfoFactory);
    }

    public interface IImageReaderWrapper
    {
        void CancelImageLoad(long loaderId);
    }

    public interface IImageWriterWrapper
    {
    }

    public interface IPreviewImageFactory
    {
        IPreviewImage CreatePreview(byte[] previewData, BitmapCacheOption cacheOption);

        IPreviewImage CreatePreview(BitmapSource bitmap);
    }
}
