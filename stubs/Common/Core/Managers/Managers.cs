// Stand-in for Common.Core.Managers editor managers (outside editor framework): plain stand-in, the document's tool managers as the library builds them; they keep nothing and do nothing.
using System;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Settings;
using Common.Core.Models.Image;

namespace Common.Core.Managers
{
    public class FlipRotateImageManager
    {
        public FlipRotateImageManager(IImageStorage imageStorage, IUIController uiController)
        {
        }
    }

    public class HistoryManager
    {
        public HistoryManager(IUIController uiController, IHistoryStateLoader historyStateLoader)
        {
        }
    }

    public class MoveManager
    {
        public MoveManager(IProcessingManager processingManager, ImageState imageState)
        {
        }
    }

    public class ExportManager : IExportManager
    {
        public ExportManager(IProcessingManager processingManager, IImageStorage imageStorage, IProcessingSettings processingSettings,
            INumberGeneratorService numberGeneratorService, IFiltersInfo filtersInfo, IEffectParameterFactory effectParameterFactory)
        {
        }

        public event Action ExportProsessingFinished;
    }

    public class MaskManager
    {
        public MaskManager(IProcessingManager processingManager, IImageStorage imageStorage)
        {
        }
    }

    public class CloneAndStampManager
    {
        public CloneAndStampManager(IProcessingManager processingManager, IImageStorage imageStorage)
        {
        }
    }

    public class CropManager
    {
        public CropManager(IProcessingSettings processingSettings)
        {
        }
    }

    public class PickerManager
    {
        public PickerManager(IProcessingSettings processingSettings)
        {
        }
    }

    public class EraseManager
    {
        public EraseManager(IProcessingManager processingManager, IImageStorage imageStorage, INumberGeneratorService numberGeneratorService,
            IEraseSettings eraseSettings)
        {
        }
    }
}
