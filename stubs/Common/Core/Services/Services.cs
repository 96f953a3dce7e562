// Stand-in for Common.Core.Services (outside editor framework): plain stand-in, the document's tool services as the library builds them; they keep nothing and do nothing.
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
        }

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
        }
    }

    public class LayersService : ILayersService
    {
        public LayersService(IHistoryService historyService, ILayersManager layersManager)
        {
        }
    }

    public class MasksService : IMasksService
    {
        public MasksService(IHistoryService historyService, MaskManager maskManager, ILayersManager layersManager)
        {
        }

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
        }
    }

    public class CloneAndStampService
    {
        public CloneAndStampService(IHistoryService historyService, CloneAndStampManager cloneAndStampManager)
        {
        }
    }

    public class EraseService
    {
        public EraseService(IHistoryService historyService, EraseManager eraseManager, ILayersManager layersManager)
        {
        }
    }

    public class PickerService
    {
        public PickerService(PickerManager pickerManager, ILayersManager layersManager)
        {
        }
    }

    public class WorkspacesService
    {
        public WorkspacesService(IDispatcher dispatcher, IHistoryService historyService, ILayersManager layersManager,
            IWorkspacesManager workspacesManager, IWorkspacesList workspacesList)
        {
        }
    }

    public class CropService
    {
        public CropService(IHistoryService historyService, CropManager cropManager)
        {
        }
    }

    public class NumberGeneratorService : INumberGeneratorService
    {
    }
}
