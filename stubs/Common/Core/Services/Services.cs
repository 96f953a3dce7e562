// Stand-in for Common.Core.Services (outside editor framework): plain stand-in, the document's tool services as the library builds them; they keep what they are given.
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Infrastructure.ApplicationEnvironment;

namespace Common.Core.Services
{
    /// <summary>Brush tool settings of the editor.</summary>
    public interface IBrushService
    {
    }

    public class BrushService : IBrushService
    {
    }

    public class FlipRotateImageService : IFlipRotateImageService
    {
        public FlipRotateImageService(IHistoryService historyService, ILayersManager layersManager, IRenderManager renderManager,
            IBrushService brushService, FlipRotateImageManager flipRotateImageManager)
        {
            HistoryService = historyService;
            LayersManager = layersManager;
            RenderManager = renderManager;
            BrushService = brushService;
            FlipRotateImageManager = flipRotateImageManager;
        }

        public IHistoryService HistoryService { get; }

        public ILayersManager LayersManager { get; }

        public IRenderManager RenderManager { get; }

        public IBrushService BrushService { get; }

        public FlipRotateImageManager FlipRotateImageManager { get; }

        /// <summary>Any document can be rotated here.</summary>
        public bool GetCanRotateCW()
        {
            return true;
        }

        /// <summary>Any document can be flipped here.</summary>
        public bool GetCanFlip()
        {
            return true;
        }

        public void RotateCW(IImageDocument document)
        {
        }

        public void RotateCCW(IImageDocument document)
        {
        }

        public void FlipVertical(IImageDocument document)
        {
        }

        public void FlipHorizontal(IImageDocument document)
        {
        }

        public void ResetFlipRotate(IImageDocument document)
        {
        }
    }

    public class FiltersService
    {
        public FiltersService(IHistoryService historyService, ILayersManager layersManager, IHistoryStepNamesProvider historyStepNamesProvider)
        {
            HistoryService = historyService;
            LayersManager = layersManager;
            HistoryStepNamesProvider = historyStepNamesProvider;
        }

        public IHistoryService HistoryService { get; }

        public ILayersManager LayersManager { get; }

        public IHistoryStepNamesProvider HistoryStepNamesProvider { get; }
    }

    public class LayersService : ILayersService
    {
        public LayersService(IHistoryService historyService, ILayersManager layersManager)
        {
            HistoryService = historyService;
            LayersManager = layersManager;
        }

        public IHistoryService HistoryService { get; }

        public ILayersManager LayersManager { get; }
    }

    public class MasksService : IMasksService
    {
        public MasksService(IHistoryService historyService, MaskManager maskManager, ILayersManager layersManager)
        {
            HistoryService = historyService;
            MaskManager = maskManager;
            LayersManager = layersManager;
        }

        public IHistoryService HistoryService { get; }

        public MaskManager MaskManager { get; }

        public ILayersManager LayersManager { get; }

        public bool IsMaskVisible { get; private set; }

        public void ClearMask(IImageDocument document, string layoutId)
        {
        }

        public void InvertMask(IImageDocument document, string layoutId)
        {
        }

        public void FillMask(IImageDocument document, string layoutId)
        {
        }

        public void CopyMask(IImageDocument document, string layoutId)
        {
        }

        public void PasteMask(IImageDocument document, string layoutId)
        {
        }

        public void ShowMask(bool isVisible)
        {
            IsMaskVisible = isVisible;
        }
    }

    public class CloneAndStampService
    {
        public CloneAndStampService(IHistoryService historyService, CloneAndStampManager cloneAndStampManager)
        {
            HistoryService = historyService;
            CloneAndStampManager = cloneAndStampManager;
        }

        public IHistoryService HistoryService { get; }

        public CloneAndStampManager CloneAndStampManager { get; }
    }

    public class EraseService
    {
        public EraseService(IHistoryService historyService, EraseManager eraseManager, ILayersManager layersManager)
        {
            HistoryService = historyService;
            EraseManager = eraseManager;
            LayersManager = layersManager;
        }

        public IHistoryService HistoryService { get; }

        public EraseManager EraseManager { get; }

        public ILayersManager LayersManager { get; }
    }

    public class PickerService
    {
        public PickerService(PickerManager pickerManager, ILayersManager layersManager)
        {
            PickerManager = pickerManager;
            LayersManager = layersManager;
        }

        public PickerManager PickerManager { get; }

        public ILayersManager LayersManager { get; }
    }

    public class WorkspacesService
    {
        public WorkspacesService(IDispatcher dispatcher, IHistoryService historyService, ILayersManager layersManager,
            IWorkspacesManager workspacesManager, IWorkspacesList workspacesList)
        {
            Dispatcher = dispatcher;
            HistoryService = historyService;
            LayersManager = layersManager;
            WorkspacesManager = workspacesManager;
            WorkspacesList = workspacesList;
        }

        public IDispatcher Dispatcher { get; }

        public IHistoryService HistoryService { get; }

        public ILayersManager LayersManager { get; }

        public IWorkspacesManager WorkspacesManager { get; }

        public IWorkspacesList WorkspacesList { get; }
    }

    public class CropService
    {
        public CropService(IHistoryService historyService, CropManager cropManager)
        {
            HistoryService = historyService;
            CropManager = cropManager;
        }

        public IHistoryService HistoryService { get; }

        public CropManager CropManager { get; }
    }

    public class NumberGeneratorService : INumberGeneratorService
    {
    }
}
