/*
 * Gathers the size, path, name, orientation and the export and layers managers that an export
 * needs, in one of two modes. Given an open image document, everything is copied from that
 * document at construction and the provider is ready at once. Given only a catalog image model,
 * construction records the database size, a preview size and the cached history step file path,
 * and leaves IsConstructed false. The first successful call to GetExportManager, GetLayersManager
 * or GetImageToPrint then loads the image from disk and replays the history step onto a new
 * processing pipeline. It also replaces the preview size with the real current size.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Media.Imaging;
using Common.Core.Containers;
using Common.Core.Containers.Models;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Image;
using Common.Core.Interfaces.Settings;
using Common.Core.Managers;
using Common.Core.Managers.Special;
using Common.Core.Managers.SpecialProcessing;
using Common.Core.Models.History;
using Common.Core.Models.Image;
using Common.Core.Operations;
using Common.Core.Operations.Crop;
using Common.Core.Operations.Layers;
using Common.Core.Settings;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Exceptions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.FileSystem;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Models.FlipRotate;
using Common.Native.Models;
using Sydalin.DAM.Core.Documents;
using Sydalin.DAM.Core.Managers;
using Sydalin.Core.Interfaces.Tutorial;
using MiplWrapper;
using Prism.Events;
using Unity;

namespace Sydalin.DAM.Core.Models.Export
{
	/// <summary>
	/// Gets pre-made information needed for export.
	/// </summary>
	public class DAMExportInformationProvider : IExportInformationProvider, IDisposable
	{
		#region Private fields

		private readonly IImageLoader _imageReader;
		private readonly IDAMImageModel _imageModel;
		private readonly IPathsProvider _pathsProvider;
		private readonly IEventAggregator _eventAggregator;

		/// <summary>
		/// In document mode this comes from the document. In model mode it is null until
		/// ConstructStubs succeeds, and it stays as it was if the image fails to load.
		/// </summary>
		private IExportManager _exportManager;
		private ICommonLayersManager _layersManager;
		/// <summary>
		/// Created only in model mode. It names the history step file and feeds the export
		/// document, and Dispose releases it only while Document is null.
		/// </summary>
		private ICacheManager _cacheManager;
		/// <summary>
		/// Makes ConstructStubs builds run one at a time when several callers trigger them at once.
		/// </summary>
		private readonly object _syncRoot = new object();

		/// <summary>
		/// Created only by ConstructStubs, so in document mode it is null and GetImageToPrint
		/// returns null without waiting.
		/// </summary>
		private SimpleProcessingManager _processingManager;
		/// <summary>
		/// Cache path of the serialized history step for _stateGuid; ConstructStubs replays it only
		/// when the file exists.
		/// </summary>
		private string _historyStepPath;
		/// <summary>
		/// Guid of the model's current state, or null when the model has none; a null or empty
		/// value skips the history replay.
		/// </summary>
		private string _stateGuid;

		#endregion

		#region Constructors

		/// <summary>
		/// Document-backed mode: the export name falls back to the document's name when fileName is
		/// null. InitWithDocument marks the provider constructed, so ConstructStubs is never
		/// reached in this mode.
		/// </summary>
		public DAMExportInformationProvider(IImageDocument document, IImageLoader imageReader, IPathsProvider pathsProvider, ILayersManager layersManager, IEventAggregator eventAggregator, string fileName = null)
			: this(imageReader, pathsProvider)
		{
			Document = document.OrThrowIfNull(nameof(document));
			_eventAggregator = eventAggregator;
			ExportFileName = fileName ?? Document.Name;
			InitWithDocument(layersManager);
		}

		/// <summary>
		/// Model-only mode: values come from the catalog model and the cache. The image load is put
		/// off until the first manager or print request.
		/// </summary>
		public DAMExportInformationProvider(IDAMImageModel imageModel, IImageLoader imageReader, IPathsProvider pathsProvider)
			: this(imageReader, pathsProvider)
		{
			_imageModel = imageModel.OrThrowIfNull(nameof(imageModel));
			InitWithModel();
		}

		/// <summary>
		/// Model-only mode as the action panel builds it; the hint executor and the image writer
		/// take no part in gathering the export information.
		/// </summary>
		public DAMExportInformationProvider(IDAMImageModel imageModel, IImageLoader imageReader, IPathsProvider pathsProvider, IHintExecutor hintExecutor, IImageWriterWrapper imageWriter)
			: this(imageModel, imageReader, pathsProvider)
		{
		}

		/// <summary>
		/// Shared by every public constructor; the loader and paths provider are required in both
		/// modes.
		/// </summary>
		private DAMExportInformationProvider(IImageLoader imageReader, IPathsProvider pathsProvider)
		{
			_imageReader = imageReader.OrThrowIfNull(nameof(imageReader));
			_pathsProvider = pathsProvider.OrThrowIfNull(nameof(pathsProvider));
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets document if possible.
		/// </summary>
		public IImageDocument Document { get; private set; }

		/// <summary>
		/// The catalog image in model-only mode; null in document-backed mode.
		/// </summary>
		public IDAMImageModel ImageModel => _imageModel;

		/// <summary>
		/// Ensures that all data is loaded.
		/// </summary>
		/// <returns></returns>
		public bool IsConstructed { get; private set; }

		/// <summary>
		/// Gets path to the original image.
		/// </summary>
		public string OriginalImagePath { get; private set; }

		/// <summary>
		/// Gets original file name.
		/// </summary>
		public string ExportFileName { get; private set; }

		/// <summary>
		/// Gets original width.
		/// </summary>
		public int OriginalImageWidth { get; private set; }

		/// <summary>
		/// Gets original height.
		/// </summary>
		public int OriginalImageHeight { get; private set; }

		/// <summary>
		/// Flip & Rotate information
		/// </summary>
		public FlipRotateInfo FlipRotateInfo { get; private set; }

		/// <summary>
		/// Gets export manager.
		/// </summary>
		/// <returns></returns>
		public IExportManager GetExportManager()
		{
			// If the build fails to load the image or is cancelled, the flag stays false and this
			// returns whatever manager was there before, which is null on a first failure. The
			// next call tries the build again.
			if (!IsConstructed)
			{
				ConstructStubs();
			}

			return _exportManager;
		}

		/// <summary>
		/// Gets layers manager.
		/// </summary>
		/// <returns></returns>
		public ICommonLayersManager GetLayersManager()
		{
			// Same lazy build as GetExportManager; in model mode this is null until a build
			// succeeds.
			if (!IsConstructed)
			{
				ConstructStubs();
			}

			return _layersManager;
		}

		/// <summary>
		/// Gets image for print purpose.
		/// </summary>
		public BitmapSource GetImageToPrint()
		{
			if (!IsConstructed)
			{
				ConstructStubs();
			}

			BitmapSource result = null;
			var finished = new ManualResetEventSlim();
			// The print operation goes to the same processing manager that received the crop
			// operation from ConstructStubs. It hands its image back through the callback, which
			// releases the wait.
			_processingManager?.EnqueueMainOperation(new PrintOperation(processingImage =>
			{
				result = processingImage;
				finished.Set();
			}));
			// Blocks until the print operation calls back; without a processing manager nothing
			// is queued, so there is no wait and the result stays null.
			if (_processingManager != null)
			{
				finished.Wait();
			}

			return result;
		}

		/// <summary>
		/// Sets save check point.
		/// </summary>
		public void SetSaveCheckPoint()
		{
			// In model mode this does nothing until ConstructStubs has assigned Document.
			Document?.SetSaveCheckPoint();
		}

		/// <summary>
		/// Cleans locally used resources.
		/// </summary>
		public void Dispose()
		{
			//Document great has it's own way of managing resources
			if (Document == null)
			{
				// Runs only while Document is null. Once a document is present, whether passed in
				// or assigned by ConstructStubs, the cache and layers managers are not released
				// here.
				_cacheManager?.Dispose();
				_layersManager?.Dispose();
				_layersManager = null;
				_exportManager = null;
				_cacheManager = null;
			}
		}

		#endregion

		#region Private helpers

		private void InitWithDocument(ILayersManager layersManager)
		{
			_layersManager = layersManager.OrThrowIfNull(nameof(layersManager));
			OriginalImagePath = Document.ImagePath;
			// The sizes fall back to 1 x 1 when the document has no image storage, and
			// FlipRotateInfo then stays null.
			OriginalImageWidth = Document.ImageStorage?.ImageInfo.CurrentImageSize.Width ?? 1;
			OriginalImageHeight = Document.ImageStorage?.ImageInfo.CurrentImageSize.Height ?? 1;

			_exportManager = Document.ExportManager;
			FlipRotateInfo = Document.ImageStorage?.FlipRotateInfo;

			IsConstructed = true;
		}

		private void InitWithModel()
		{
			// A model without a current state gets a null guid and no flip-rotate info, and
			// ConstructStubs will not replay any history for it.
			_stateGuid = _imageModel.CurrentState?.Guid;
			OriginalImagePath = _imageModel.GetImagePath();
			ExportFileName = _imageModel.GetFileName();
			// These database sizes are provisional. The preview size below overwrites them, and a
			// successful ConstructStubs overwrites that in turn.
			OriginalImageWidth = _imageModel.DBImage.Width;
			OriginalImageHeight = _imageModel.DBImage.Height;
			if (_imageModel.CurrentState != null)
			{
				FlipRotateInfo = new FlipRotateInfo();
				// The stored orientation number is cast straight to ImageOrientationEnum.
				FlipRotateInfo.SetFlipRotateInfo((ImageOrientationEnum)_imageModel.CurrentState.ImageOrientation);
			}

			// These services come from the global container. The cache manager built from them
			// gives the history step file name.
			var filtersPreviewCollection = IOContainer.Instance.Resolve<FiltersPreviewCollection>();
			var fileSystemApi = IOContainer.Instance.Resolve<IFileSystemApi>();
			_cacheManager = new DAMCacheManager(_pathsProvider, filtersPreviewCollection, fileSystemApi);

			_historyStepPath = _cacheManager.GetNameHistoryStepFile(_stateGuid);

			// Falls back to the model's own size when the history file is missing or no crop size
			// can be read from it. For example, with no file and a 4000 x 3000 model,
			// croppedImageSize is 4000 x 3000.
			if (!File.Exists(_historyStepPath)
				|| !CropDescriptionDeserializer.TryGetCroppedImageSizeFromHistoryStep(_historyStepPath,
					out Size croppedImageSize))
			{
				croppedImageSize = new Size(_imageModel.Width, _imageModel.Height);
			}

			// The preview size passes the cropped size through the helper with a fixed
			// Rotated180CCW orientation, not the model's stored orientation.
			const ImageOrientationEnum defaultOrientation = ImageOrientationEnum.Rotated180CCW;
			Size imageSizeForPreview = MiplFlipRotateHelper.GetFlipRotateSize(croppedImageSize, defaultOrientation);
			OriginalImageWidth = imageSizeForPreview.Width;
			OriginalImageHeight = imageSizeForPreview.Height;
			// Left false so that the first manager or print request runs ConstructStubs; the sizes
			// above serve only until then.
			IsConstructed = false;
		}

		private void ConstructStubs()
		{
			// A cancellation is swallowed, so IsConstructed stays false and a later call retries.
			// Any other exception reaches the caller of the getter.
			try
			{
				lock (_syncRoot)
				{
					// Overwrites the model's file name with the image path's name minus its
					// extension; a path ending in beach.jpg gives beach.
					ExportFileName = Path.GetFileNameWithoutExtension(OriginalImagePath);
					// Document is still null on a model-mode build, so the token is
					// CancellationToken.None.
					CancellationToken cancellationToken = Document?.CancellationToken ?? CancellationToken.None;

					var imageSizeCalculator = new ImageSizeCalculator();
					// Each call builds a new image storage, processing manager and layers manager
					// from scratch; nothing from an earlier failed attempt is reused.
					var imageStorage = new ImageStorage {ImageState = new ImageState(imageSizeCalculator, _eventAggregator), ImageInfo = new ImageInfo()};
					imageStorage.ImageState.SetImageLoadState(new ImageLoadState());
					var deserializeSpecific = new ExportDeserializeSpecific(_imageReader);

					_processingManager = new SimpleProcessingManager();
					IProcessingSettings processingSettings = AppStorages.AppSettings.ProcessingSettings;
					IFiltersInfo filtersInfo = IOContainer.Instance.Resolve<IFiltersInfo>();
					IWorkspacesList workspacesList = IOContainer.Instance.Resolve<IWorkspacesList>();
					IFiltersGroupFactory filtersGroupFactory = IOContainer.Instance.Resolve<IFiltersGroupFactory>();
					IHistoryStateLoader historyStateLoader = IOContainer.Instance.Resolve<IHistoryStateLoader>();
					IEffectParameterFactory effectParameterFactory = IOContainer.Instance.Resolve<IEffectParameterFactory>();

					var layersManager = new SimpleLayersManager(filtersInfo, workspacesList, filtersGroupFactory, imageSizeCalculator);
					// A load failure is logged inside GetMiplImage and ends the build with
					// IsConstructed false and the managers unchanged.
					IMiplImage image = GetMiplImage(_imageReader, OriginalImagePath, _imageModel.Guid);
					if (image == null)
					{
						IsConstructed = false;
						return;
					}

					var exportDocument = new ExportDocument(image, _processingManager, _cacheManager, imageStorage, cancellationToken);
					_exportManager = new ExportManager(_processingManager, imageStorage, processingSettings, exportDocument.NumberGeneratorService, filtersInfo, effectParameterFactory);
					// The export document is cleaned when export processing finishes; Dispose
					// never touches it.
					_exportManager.ExportProsessingFinished += exportDocument.CleanDocument;
					layersManager.InitImage(exportDocument, string.Empty, string.Empty, null, cancellationToken);
					_layersManager = layersManager;

					var setHistoryStepModel = new SetHistoryStepModel(_layersManager, historyStateLoader);
					// The saved history step is replayed only when a state guid and its cache file
					// both exist. Without a replay, the crop read from Result below may be null.
					if (!string.IsNullOrEmpty(_stateGuid) && File.Exists(_historyStepPath))
					{
						setHistoryStepModel.SetStep(exportDocument, deserializeSpecific, _historyStepPath, cancellationToken, false);
					}

					// Assigned only after the image has loaded, so a failed load leaves Document
					// null.
					Document = exportDocument;
					ICropAdjustment cropAdjustment = setHistoryStepModel.Result?.CropAdjustment;
					imageStorage.CropAdjustment = cropAdjustment;

					// With no crop, the storage is sized to the full image. In both cases the
					// current size is then read back into the original width and height, replacing
					// the preview values.
					if (cropAdjustment == null)
					{
						imageStorage.SetImageSize(imageStorage.ImageInfo.ImageSize);
					}

					imageStorage.UpdateImageSize(null);
					OriginalImageWidth = imageStorage.ImageInfo.CurrentImageSize.Width;
					OriginalImageHeight = imageStorage.ImageInfo.CurrentImageSize.Height;
					// A CropOperation is queued even when cropAdjustment is null.
					_processingManager?.EnqueueMainOperation(new CropOperation(cropAdjustment));

					IsConstructed = true;
				}
			}
			catch (OperationCanceledException)
			{
			}
		}

		/// <summary>
		/// Lets the catch below also handle corrupted-state exceptions such as access violations. A
		/// bad file then logs a warning and yields null instead of ending the process.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		[System.Security.SecurityCritical]
		private static IMiplImage GetMiplImage(IImageLoader imageLoader, string imagePath, string imageGuid)
		{
			try
			{
				// The third argument is left at its default, and the load cannot be cancelled.
				var imageLoadResult = imageLoader.OpenImage(imagePath,
					imageGuid, default, CancellationToken.None);
				return imageLoadResult.Image;
			}
			catch (Exception ex)
			{
				Log.Warning(ex);
			}

			return null;
		}

		#endregion Private helpers
	}
}
