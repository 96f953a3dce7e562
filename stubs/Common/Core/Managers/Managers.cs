// Stand-in for Common.Core.Managers editor managers (outside editor framework): plain stand-in, the document's tool managers as the library builds them; they keep what they are given.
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
            ImageStorage = imageStorage;
            UIController = uiController;
        }

        public IImageStorage ImageStorage { get; }

        public IUIController UIController { get; }
    }

    public class HistoryManager
    {
        public HistoryManager(IUIController uiController, IHistoryStateLoader historyStateLoader)
        {
            UIController = uiController;
            HistoryStateLoader = historyStateLoader;
        }

        public IUIController UIController { get; }

        public IHistoryStateLoader HistoryStateLoader { get; }
    }

    public class MoveManager
    {
        public MoveManager(IProcessingManager processingManager, ImageState imageState)
        {
            ProcessingManager = processingManager;
            ImageState = imageState;
        }

        public IProcessingManager ProcessingManager { get; }

        public ImageState ImageState { get; }
    }

    public class ExportManager : IExportManager
    {
        public ExportManager(IProcessingManager processingManager, IImageStorage imageStorage, IProcessingSettings processingSettings,
            INumberGeneratorService numberGeneratorService, IFiltersInfo filtersInfo, IEffectParameterFactory effectParameterFactory)
        {
            ProcessingManager = processingManager;
            ImageStorage = imageStorage;
            ProcessingSettings = processingSettings;
            NumberGeneratorService = numberGeneratorService;
            FiltersInfo = filtersInfo;
            EffectParameterFactory = effectParameterFactory;
        }

        public event Action ExportProsessingFinished;

        public IProcessingManager ProcessingManager { get; }

        public IImageStorage ImageStorage { get; }

        public IProcessingSettings ProcessingSettings { get; }

        public INumberGeneratorService NumberGeneratorService { get; }

        public IFiltersInfo FiltersInfo { get; }

        public IEffectParameterFactory EffectParameterFactory { get; }
    }

    public class MaskManager : IMaskManager
    {
        public MaskManager(IProcessingManager processingManager, IImageStorage imageStorage)
        {
            ProcessingManager = processingManager;
            ImageStorage = imageStorage;
        }

        public IProcessingManager ProcessingManager { get; }

        public IImageStorage ImageStorage { get; }
    }

    public class CloneAndStampManager
    {
        public CloneAndStampManager(IProcessingManager processingManager, IImageStorage imageStorage)
        {
            ProcessingManager = processingManager;
            ImageStorage = imageStorage;
        }

        public IProcessingManager ProcessingManager { get; }

        public IImageStorage ImageStorage { get; }
    }

    public class CropManager
    {
        public CropManager(IProcessingSettings processingSettings)
        {
            ProcessingSettings = processingSettings;
        }

        public IProcessingSettings ProcessingSettings { get; }
    }

    public class PickerManager
    {
        public PickerManager(IProcessingSettings processingSettings)
        {
            ProcessingSettings = processingSettings;
        }

        public IProcessingSettings ProcessingSettings { get; }
    }

    public class EraseManager
    {
        public EraseManager(IProcessingManager processingManager, IImageStorage imageStorage, INumberGeneratorService numberGeneratorService,
            IEraseSettings eraseSettings)
        {
            ProcessingManager = processingManager;
            ImageStorage = imageStorage;
            NumberGeneratorService = numberGeneratorService;
            EraseSettings = eraseSettings;
        }

        public IProcessingManager ProcessingManager { get; }

        public IImageStorage ImageStorage { get; }

        public INumberGeneratorService NumberGeneratorService { get; }

        public IEraseSettings EraseSettings { get; }
    }
}
