/*
 * Loads one image model into a document in the background and hands it to the render manager.
 * LoadFile schedules LoadAsync on the container's task manager under the model's Guid, unless
 * settings suppress full image loads. LoadAsync creates a blank document in the _document field
 * and fills it with the decoded image through CreateDocument. It then applies saved history steps
 * through LoadHistory, and unless that returns false it makes the document current and finishes at
 * once or after the render manager's load-state event. Cancel and the catch blocks pass _document
 * to PrepareCleanDocument, and a static generator gives each load an id that the image reader can
 * cancel.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Events;
using Common.Core.Interfaces;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.CrashLogging;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Logics.Tasks;
using Common.Infrastructure.Mediators;
using Common.Plugin;
using Common.Settings.Trace;
using Common.Web.Helpers;
using Sydalin.Core.Documents;
using Sydalin.Core.RawHandler;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Settings;
using MiplWrapper;
using Unity;

namespace Sydalin.DAM.Core.Documents
{
	/// <summary>The class with algorithm for loading and render the image</summary>
	public class DAMLoadModel
	{
		/// <summary>Generates ids for image loading/deserialization processes</summary>
		private static readonly LoaderIdGenerator _idGenerator = new LoaderIdGenerator();

		#region Dependencies

		/// <summary>The instance of <see cref="IImageReaderWrapper" /></summary>
		private readonly IImageReaderWrapper _imageReader;

		/// <summary>The instance of <see cref="IImageLoader" /></summary>
		private readonly IImageLoader _imageLoader;

		/// <summary>The instance of <see cref="Prism.Events.IEventAggregator"/></summary>
		private readonly Prism.Events.IEventAggregator _eventAggregator;

		/// <summary>The instance of <see cref="DAMContainer"/></summary>
		private readonly DAMContainer _container;

		/// <summary>The instance of <see cref="IDAMImageModel"/></summary>
		private readonly IDAMImageModel _model;

		/// <summary>The instance of <see cref="IDebugSettingsProvider"/></summary>
		private readonly IDebugSettingsProvider _debugSettingsProvider;

		/// <summary>The instance of <see cref="IPerformanceLogger"/></summary>
		private readonly IPerformanceLogger _logger;

		/// <summary>Represents the image document instance</summary>
		private ISydalinImageDocument _document;
		#endregion

		/// <summary>
		/// The class constructor
		/// </summary>
		/// <param name="container">Composer of all DAM dependencies</param>
		/// <param name="model">The instance of <see cref="IDAMImageModel"/></param>
		/// <param name="imageReader">The instance of <see cref="IImageReaderWrapper"/></param>
		/// <param name="imageLoader">The instance of <see cref="IImageLoader"/></param>
		/// <param name="debugSettingsProvider">The instance of <see cref="IDebugSettingsProvider"/></param>
		public DAMLoadModel(DAMContainer container, IDAMImageModel model, IImageReaderWrapper imageReader, 
			IImageLoader imageLoader, IDebugSettingsProvider debugSettingsProvider)
		{
			_imageLoader = imageLoader;
			_imageReader = imageReader;
			_debugSettingsProvider = debugSettingsProvider;
			// The aggregator comes from the shared EventContainer instance, not from a constructor
			// parameter.
			_eventAggregator = EventContainer.EventInstance.EventAggregator;
			_container = container;
			_model = model;
			// Each instance gets its own performance logger, which LoadAsync uses to time the
			// whole load.
			_logger = LoggersFactory.CreatePerformanceLogger();
		}

		/// <summary>
		/// Schedules loading of the specified image
		/// </summary>
		/// <param name="cancelToken">Cancellation token</param>
		[HandleProcessCorruptedStateExceptions]
		[SecurityCritical]
		public void LoadFile(CancellationToken cancelToken)
		{
			try
			{
				// When the setting suppresses full image loads, nothing is scheduled and no
				// document is created.
				if (!SettingsProvider.DAMSettings.SuppressFullImageLoad)
				{
					// Work is keyed by the model's Guid at medium priority; LoadAsync catches its
					// own failures, so this try covers the settings read and the scheduling call.
					_container.TaskManager.Schedule(_model.Guid, () => LoadAsync(cancelToken).DontAwait(),
						PriorityEnum.Medium, SubPriorityEnum.VeryHigh400);
				}
			}
			catch (Exception exception)
			{
				// Errors are logged and reported, not rethrown, so the caller carries on with no
				// load started.
				Log.Error(exception);
				SentryLogger.CaptureUnhandledException(exception);
			}
		}

		/// <summary>
		/// Loads the document of image and sets to the RenderManager
		/// </summary>
		/// <param name="cancelToken">Cancellation token</param>
		public async Task LoadAsync(CancellationToken cancelToken)
		{
			// _model may be null here, in which case the message has no file name and the body
			// below does nothing.
			using (_logger.WithMessage($"LoadFile:{_model?.GetFileName()}"))
			{
				// Only the first corrected path is used; if there is none, filename is null and
				// the load is skipped.
				var filename = (_model?.GetImagePath()).GetCorrectImagePaths().FirstOrDefault();

				if (_model != null && !string.IsNullOrEmpty(filename))
				{
					// The id is stored on the model so Cancel can pass it to the image reader and
					// stop this load only.
					var loaderId = _idGenerator.GetNextFreeId();
					_model.LoaderId = loaderId;

					try
					{
						// The blank document is stored in the field first, so CreateDocument fills
						// it and the catch blocks and Cancel can clean it up if a later step
						// fails.
						_document = _container.CreateBlankDocument(_model.Guid, cancelToken);
						// Each token check turns a cancellation into OperationCanceledException,
						// which the first catch handles by cleaning the document without
						// publishing a failure.
						cancelToken.ThrowIfCancellationRequested();

						var createdDocument = await CreateDocument(filename, _model, cancelToken, loaderId).ConfigureAwait(false);
						cancelToken.ThrowIfCancellationRequested();
						// Null means no image was decoded or CreateDocument already reported its
						// error, so the load ends without history.
						if (createdDocument == null)
						{
							return;
						}
						// Start and stop of the load indicator bracket only the history step; stop
						// runs even if history throws.
						_container.UIController.StartDocumentLoad();

						// LoadHistory returns true, false or null; null is treated like success
						// below, and only an explicit false stops the load.
						bool? historyResult;
						try
						{
							historyResult = await LoadHistory(_document, _model, cancelToken).ConfigureAwait(false);
						}
						finally
						{
							_container.UIController.StopDocumentLoad();
						}

						cancelToken.ThrowIfCancellationRequested();

						if (historyResult != false)
						{
							_container.SetCurrentDocument(_document);

							var imageLoadState = _container.RenderManager.ImageState.GetImageLoadState();
							if (historyResult != false && !imageLoadState.IsValidInitialState)
							{
								// If the render state is not yet a valid initial state, finishing
								// waits for ImageLoadStateChanged; the handler unsubscribes
								// itself, so it runs once.
								_container.RenderManager.ImageState.ImageLoadStateChanged += RaiseImageLoadFinished;
							}
							else
							{
								RaiseImageLoadFinished(imageLoadState);
							}
						}
					}
					catch (OperationCanceledException)
					{
						// Cancellation is silent: the document is cleaned and no failure event is
						// published.
						_container?.PrepareCleanDocument(_document);
					}
					catch (Exception exception)
					{
						Log.Warning(exception);
						if (exception.InnerException != null)
						{
							Log.Warning(exception.InnerException);
						}

						_container.PrepareCleanDocument(_document);

						// The failure event is skipped when cancellation was requested, so a
						// cancelled load is not reported as an error.
						if (!cancelToken.IsCancellationRequested)
						{
							_eventAggregator.GetEvent<DAMEvents.HistoryLoadFailed>().Publish(new PropagateDAMImageExceptionEventArgs
								(filename, _model)
							{
								Exception = exception
							});
						}
					}
				}
			}
		}

		private void RaiseImageLoadFinished(ImageLoadState imageLoadState)
		{
			// Unsubscribing first keeps the handler to a single run, whether it is called directly
			// or from the event.
			_container.RenderManager.ImageState.ImageLoadStateChanged -= RaiseImageLoadFinished;
			UpdateUIControls(_container.RenderManager);
			NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Manage);
			// Analytics and plugin follow-ups run only for a valid initial state; otherwise only
			// the render refresh and navigation happen.
			if (imageLoadState.IsValidInitialState)
			{
				// A missing image path falls back to an empty extension instead of passing null to
				// IsRawExtension.
				var analyticEventType = ImageFileTypes.IsRawExtension(Path.GetExtension(_container.CurrentImageDocument?.ImagePath) ?? string.Empty) ? AnalyticsEventsEnum.ImageLoadedEditor : AnalyticsEventsEnum.ImageLoadedFolders;
				Analytics.SendAsync(analyticEventType, null, _container?.CurrentImageDocument?.Guid);

				if(PluginManager.Instance.IsSmartObjectMode && !PluginManager.Instance.DisplayDialog)
				{
					CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.ExportToPlugin.Execute();
				}

				// The scheduled export runs once and the flag is cleared, so the next load does
				// not repeat it.
				if (PluginManager.Instance.IsExportToExtraPsPluginScheduled)
				{
					CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>().PluginsCommands.UsePsPluginCommand.Execute(PluginManager.Instance.LastSelectedExtraPsPluginTitle);
					PluginManager.Instance.IsExportToExtraPsPluginScheduled = false;
				}
			}
		}

		private static void UpdateUIControls(IRenderManager renderManager)
		{
			// The state info is refreshed before the original and current images and their zoomed
			// views are rendered.
			renderManager.UpdateImageStateInfo();
			renderManager.RenderImageOriginal();
			renderManager.RenderImageCurrent();
			renderManager.RenderImageOriginalZoom();
			renderManager.RenderImageCurrentZoom();
		}

		/// <summary>Cancels the render</summary>
		[HandleProcessCorruptedStateExceptions]
		[SecurityCritical]
		public void Cancel(CancellationToken cancellationToken)
		{
			try
			{
				_container.PreviewManager.UpdateGetPreviewSubPriority(_model, PreviewSizeEnum.Large, PriorityEnum.Medium, SubPriorityEnum.Minimal600, cancellationToken);
				_container.RenderManager.ClearRender();

				// Wait while image will canceled before leave old document
				if (_model != null)
				{
					// This uses the id that LoadAsync stored on the model.
					_imageReader.CancelImageLoad(_model.LoaderId);
				}
			}
			catch (Exception exception)
			{
				Log.Warning(exception);
			}
			finally
			{
				// The finally block cleans and drops the document even if a cancel step throws, so
				// later cleanup in LoadAsync receives a null document.
				_container?.PrepareCleanDocument(_document);
				_document = null;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		private async Task<bool?> LoadHistory(ISydalinImageDocument document, IDAMImageModel model, CancellationToken cancellationToken)
		{
			// The path is read before the try so the failure events below can name the file.
			var imagePath = document.ImagePath;
			try
			{
				var deserializer = new DAMDeserializeSpecific(_imageLoader, model);

				// These two services are resolved from the global IOContainer rather than from
				// DAMContainer.
				var layersManager = IOContainer.Instance.Resolve<ILayersManager>();
				var brushService = IOContainer.Instance.Resolve<Common.Core.Services.IBrushService>();

				var historyResult = await new GetHistoryStepsModel(_container.DBManager, _container.RenderManager,
					layersManager, brushService, _container.UIController, _debugSettingsProvider)
					.LoadHistory(document, deserializer, model, cancellationToken).ConfigureAwait(false);

				// A false result is reported here without an exception, and LoadAsync then skips
				// making the document current.
				if (historyResult == false)
				{
					_eventAggregator.GetEvent<DAMEvents.HistoryLoadFailed>().Publish(
						new PropagateDAMImageExceptionEventArgs(imagePath, model));
				}

				return historyResult;
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown so LoadAsync's cancel catch handles it instead of it
				// being reported as a failure.
				throw;
			}
			catch (Exception exception)
			{
				_container?.PrepareCleanDocument(_document);
				if (!cancellationToken.IsCancellationRequested)
				{
					Log.Warning(exception);
					_eventAggregator.GetEvent<DAMEvents.HistoryLoadFailed>().Publish(
						new PropagateDAMImageExceptionEventArgs(imagePath, model)
						{
							Exception = exception
						});
				}

				// Other failures become false, so LoadAsync sees a failed history rather than an
				// exception.
				return false;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		private async Task<ISydalinImageDocument> CreateDocument(string filename, IDAMImageModel model, CancellationToken cancellationToken, long id = -1)
		{
			try
			{
				var fileName = model.GetFileName();
				var deserializer = new DAMDeserializeSpecific(_imageLoader, model);
				// The loader id goes to the deserializer so Cancel can stop this decode through
				// the image reader.
				IMiplImage image =
					deserializer.LoadImage(filename, model.Guid, cancellationToken, id);

				image?.GetLoadState();

				if (image != null)
				{
					var imageInfo = deserializer.CreateImageInfo(image, filename, cancellationToken);
					// FileInfo is built from the model's image path, while decoding used the
					// corrected filename.
					imageInfo.FileInfo = new FileInfo(model.GetImagePath());

					await _container.LoadManager.InitDocumentWithImageAsync
						(_document, _container.RenderManager, image, imageInfo, true, cancellationToken).ConfigureAwait(false);
					// The document is the field filled by CreateBlankDocument; a null image
					// returns null and the caller stops before history.
					return _document;
				}

				return null;
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown for LoadAsync to handle; other errors are reported and
				// return null.
				throw;
			}
			catch (Exception exception)
			{
				_container?.PrepareCleanDocument(_document);
				if (!cancellationToken.IsCancellationRequested)
				{
					Log.Warning(exception);
					_eventAggregator.GetEvent<DAMEvents.HistoryLoadFailed>().Publish(
						new PropagateDAMImageExceptionEventArgs(filename, model)
						{
							Exception = exception
						});
				}

				return null;
			}
		}
	}
}
