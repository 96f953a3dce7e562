/*
 * Renders gallery images to JPG files in a temporary share folder and sends them to a connected
 * device. For each image, ExportImages sets up an image composer, asks it to generate export data,
 * and blocks a pool thread on an AutoResetEvent until the composer's ExportRequested handler
 * writes the JPG and signals. It then sends the collected paths through the device model, counts
 * the distinct file-sent notifications, and shows a connection-lost dialog when fewer files
 * arrived than were written. A CancelProgress event sets a cancel flag and aborts the transfer.
 * Per-export state is reset in StartExport, and a call made while an export runs returns at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Models.Export;
using Common.Files.Export;
using Common.Files.Helpers;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.DataModels.Export.Models;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Models;
using Common.Infrastructure.Settings;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Sharing.DataModels;
using Common.Sharing.Resources;
using Common.Web;
using Common.Web.Helpers;
using Common.Web.ImageComposers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Storages;
using Prism.Events;

namespace Sydalin.DAM.Core.Models.Export
{
	public class DeviceShareModel
	{
		private readonly IImageComposerStorage _composerStorage;
		private readonly IImageComposerCreator _composerCreator;
		private readonly IApplicationInfo _applicationInfo;
		private readonly IEventAggregator _eventAggregator;
		private readonly IDispatcher _dispatcher;
		private readonly DAMStorage _damStorage;
		private readonly IDeviceModel _deviceModel;
		private readonly IDialogCreator _dialogCreated;
		/// <summary>
		/// Each Set releases one WaitOne and the event resets itself, so each image waits for its
		/// own signal.
		/// </summary>
		private AutoResetEvent _stopWaitHandle = new AutoResetEvent(initialState: false);
		private IExportInformationProvider _currentExportProvider;

		/// <summary>
		/// Holds the paths of successfully written JPGs; _filesSent holds the names the device
		/// reported, and the two counts are compared at the end.
		/// </summary>
		private List<string> _exportsFiles;
		private List<string> _filesSent;

		private string _exportDirectory;
		private string _lastFileSent;

		private ExportProgressReporter _reporter;
		/// <summary>
		/// Set by the CancelProgress subscriber, read by the render loop and by ExportImages, and
		/// cleared again by StartExport.
		/// </summary>
		private bool _isCancel;
		private bool _isExporting;

		public event Action<UploadResultDataModel> UploadFinished;
		public event Action UploadStarted;

		public DeviceShareModel(DAMStorage storage, IApplicationInfo applicationInfo, IDialogCreator dialogCreated, IPathsProvider pathsProvider, IEventAggregator eventAggregator, IDispatcher dispatcher, IImageComposerStorage imageComposerStorage, IImageComposerCreator composerCreator, IDeviceModel deviceModel)
		{
			_applicationInfo = applicationInfo;
			_eventAggregator = eventAggregator;
			_dispatcher = dispatcher;
			_damStorage = storage;
			_composerStorage = imageComposerStorage;
			_composerCreator = composerCreator;
			_deviceModel = deviceModel;
			_dialogCreated = dialogCreated;
			_exportDirectory = Path.Combine(Path.GetTempPath(), pathsProvider.GetApplicationDataFolderName() + " Share");
			_eventAggregator.GetEvent<CancelProgress>().Subscribe(OnCancelProgress);
		}

		public async Task ExportImages(IEnumerable<DAMExportInformationProvider> infoProviders)
		{
			// A call made during a running export is dropped, not queued.
			if (_isExporting)
			{
				return;
			}

			StartExport();

			// The export is finished also when rendering or sending throws, so the next export is
			// not dropped.
			try
			{
				Analytics.Send(AnalyticsEventsEnum.DevicesImages, (
					imagesCount: infoProviders.Count(),
					ConnectionHash: _deviceModel.ConnectionHash
				));

				// Exactly one provider takes the single path, which reuses the selected model's
				// composer. Zero or several providers take the loop; with zero, an empty list is
				// sent.
				if (infoProviders?.Count() == 1)
				{
					await HandleExport(infoProviders).FreeContext();
				}
				else
				{
					await HandleMultiExport(infoProviders).FreeContext();
				}

				if (!_isCancel)
				{
					await SendImagesAsync(_exportsFiles).FreeContext();
				}

				// Compares distinct reported names with written files; for example, 3 written and
				// 2 reported shows the dialog. A cancel skips both sending and the dialog.
				if (!_isCancel && _filesSent.Count != _exportsFiles.Count)
				{
					ShowConnectionLostDialog();
				}
			}
			finally
			{
				FinishExport();
			}
		}

		private void ShowConnectionLostDialog()
		{
			_dispatcher.Invoke(() =>
			{
				_dialogCreated.ConnectionLostDialog();
			});
		}

		private void StartExport()
		{
			CleanTemp();
			CreateTemp();

			_exportsFiles = new List<string>();
			_filesSent = new List<string>();
			_isCancel = false;
			_isExporting = true;
			_lastFileSent = string.Empty;

			// Subscribed here and removed in FinishExport, so each export holds one subscription
			// to the device's file-sent event.
			_deviceModel.FileSent += OnFileSent;

			EventContainer.EventInstance.EventAggregator.GetEvent<ExportStarted>().Publish();
		}

		private void FinishExport()
		{
			CleanTemp();
			HideProgress();
			_isExporting = false;

			_deviceModel.FileSent -= OnFileSent;

			EventContainer.EventInstance.EventAggregator.GetEvent<ExportFinished>().Publish(ExportResultEnum.Normal);
		}

		private void ShowProgress(string message)
		{
			_eventAggregator.GetEvent<ShowProgress>().Publish(new BlockingProgressInfo(message));
			_dispatcher.Invoke(() => { return; });
		}

		private ExportProgressReporter ShowProgress(CancellationTokenSource token, int itemsCount = 1)
		{
			BlockingProgressInfo progressInfo = new BlockingProgressInfo("Exporting".Translate(), tokenSource: token);
			progressInfo.SetTotalItems(itemsCount);
			_reporter = new ExportProgressReporter(progressInfo);
			_reporter.SetTotalCount(itemsCount);

			_eventAggregator.GetEvent<ShowProgress>().Publish(progressInfo);
			_dispatcher.Invoke(() => { return; });

			return _reporter;
		}

		private void ShareProgress(CancellationTokenSource token, int itemsCount = 1)
		{
			BlockingProgressInfo progressInfo = new BlockingProgressInfo("Sharing".Translate(), tokenSource: token);
			progressInfo.SetTotalItems(itemsCount);
			_reporter = new ExportProgressReporter(progressInfo);
			_reporter.SetTotalCount(itemsCount);

			_eventAggregator.GetEvent<ShowProgress>().Publish(progressInfo);
			_dispatcher.Invoke(() => { return; });
		}

		private void HideProgress()
		{
			_eventAggregator.GetEvent<HideProgress>().Publish();
		}

		private Task SendImagesAsync(List<string> exportsFiles)
		{
			// Replaces _reporter, so OnFileSent advances a counter sized to the number of files to
			// send.
			ShareProgress(new CancellationTokenSource(), exportsFiles.Count);

			if (!_deviceModel.IsDeviceConnected)
			{
				// The connect dialog runs on the dispatcher. The connection is checked again after
				// it closes; if it is still down, nothing is sent and the written files show as
				// lost.
				_dispatcher.Invoke(() => { return _dialogCreated.ShowConnectToDeviceDialog(_deviceModel, _dispatcher, _dialogCreated, inShare: true); });

				if (!_deviceModel.IsDeviceConnected)
				{
					return Task.CompletedTask;
				}
			}

			return _deviceModel.SendFileToDeviceAsync(exportsFiles);
		}

		private bool ShareImageJpg(ICommonImageInfo imageData, IExportInformationProvider provider)
		{
			bool isSave = false;
			if (provider != null)
			{
				string attachmentFilePath = GetTempAttachmentPath(provider.ExportFileName);
				// Starts from the saved export settings sized to the original image, then forces
				// JPG output to the temporary attachment path.
				ExportParameters par = ExportParameters.GetDefaultParameters(CommonSettings.Instance.ExportParameters, new IntSize(provider.OriginalImageWidth, provider.OriginalImageHeight));
				par.FlipRotateInfo = provider.FlipRotateInfo;
				par.FileFormat = FileFormats.Jpg;
				par.ExportFilePath = attachmentFilePath;
				ICommonLayersManager layers = provider.GetLayersManager();
				IExportManager exportManager = provider.GetExportManager();
				isSave = SaveImageJpg(imageData, provider.Document, par, layers, exportManager);

				// Progress moves on even when the save failed.
				_reporter?.ReportProgress();
			}

			return isSave;
		}

		private Task HandleExport(IEnumerable<DAMExportInformationProvider> infoProviders)
		{
			ShowProgress(ShareStrings.ProgressExportImage);
			return Task.Run(() =>
			{
				var infoProvider = infoProviders.FirstOrDefault();
				_currentExportProvider = infoProvider;
				IntSize originalImageSize = new IntSize(infoProvider.OriginalImageWidth, infoProvider.OriginalImageHeight);

				// A new composer is built only when the selected model's Guid differs from the
				// current composer's image; otherwise the existing composer is reused.
				if (_damStorage.SelectedModel?.Guid != null)
				{
					if (_composerStorage?.CurrentImageComposer?.ImageGuid != _damStorage.SelectedModel?.Guid)
					{
						_composerCreator.CreateComposerForGalleryImage(_damStorage.SelectedModel);
					}
				}

				_composerStorage.CurrentImageComposer.GenerateDataForExport(originalImageSize);
				_composerStorage.CurrentImageComposer.ExportRequested += OnExportRequested;

				// The pool thread blocks here until OnExportRequested writes the file and calls
				// Set.
				_stopWaitHandle.WaitOne();
			});
		}

		private Task HandleMultiExport(IEnumerable<DAMExportInformationProvider> infoProviders)
		{
			ShowProgress(new CancellationTokenSource(), itemsCount: infoProviders.Count());
			return Task.Run(() =>
			{
				foreach (var infoProvider in infoProviders)
				{
					// Cancel is checked only between images, so an image already being rendered
					// still completes.
					if (_isCancel)
					{
						return;
					}
					_currentExportProvider = infoProvider;

					IDAMImageModel model = infoProvider.ImageModel;
					// Each image gets a new composer, and the handler is attached to that composer
					// before this thread waits for it.
					_composerCreator.CreateComposerForGalleryImage(model);
					IntSize originalImageSize = new IntSize(infoProvider.OriginalImageWidth, infoProvider.OriginalImageHeight);
					_composerStorage.CurrentImageComposer.GenerateDataForExport(originalImageSize);

					_composerStorage.CurrentImageComposer.ExportRequested += OnMultiExportRequested;

					_stopWaitHandle.WaitOne();
				}
			});
		}

		private void OnMultiExportRequested(ICommonImageInfo imageData)
		{
			try
			{
				ShareImageJpg(imageData, _currentExportProvider);

				_stopWaitHandle.Set();
				// Detaching from the current composer keeps a later export on the same composer
				// from running this handler twice.
				_composerStorage.CurrentImageComposer.ExportRequested -= OnMultiExportRequested;
			}
			catch (OperationCanceledException)
			{
			}
		}

		private void OnExportRequested(ICommonImageInfo imageData)
		{
			ShareImageJpg(imageData, _currentExportProvider);

			_stopWaitHandle.Set();
			_composerStorage.CurrentImageComposer.ExportRequested -= OnExportRequested;
		}

		private void OnFileSent(string fileName)
		{
			// Only the last name is compared, so repeats in a row count once; for example, a, a, b
			// counts 2.
			if (!fileName.Equals(_lastFileSent))
			{
				_reporter?.ReportProgress();
				_lastFileSent = fileName;
				_filesSent.Add(fileName);
			}
		}

		private bool SaveImageJpg(ICommonImageInfo imageData, IImageDocument document, ExportParameters parameters, ICommonLayersManager layersManager, IExportManager exportManager)
		{
			try
			{
				var imageExporter = new ImageExporter(_applicationInfo);
				imageExporter.Export(imageData, parameters, CancellationToken.None, layersManager, exportManager, document);
				// Only successful exports add a path, so failed images do not raise the count the
				// sent files are compared with.
				_exportsFiles.Add(parameters.ExportFilePath);

				return true;
			}
			catch (Exception e)
			{
				Log.Warning(e);
				return false;
			}
		}

		private void OnCancelProgress()
		{
			_isCancel = true;
			_deviceModel.AbortCurrentTransfer();
		}

		private string GetTempAttachmentPath(string fileName)
		{
			// Returns null for an empty name or an unwritable folder. Otherwise it returns the
			// folder joined with the base name plus ".jpg", and deletes any old file at that path.
			if (string.IsNullOrEmpty(fileName))
			{
				return null;
			}

			string exportDirectory = _exportDirectory;
			if (!FileSystemHelper.IsDirectoryWritable(exportDirectory))
			{
				return null;
			}

			string result = exportDirectory;

			try
			{
				// If building the path throws, the folder path itself is returned; if only the
				// delete throws, the built path is kept.
				result = Path.Combine(exportDirectory, (Path.GetFileNameWithoutExtension(fileName) ?? fileName) + ".jpg");

				FileSystemHelper.DeleteFile(result);
			}
			catch { }

			return result;
		}

		private void CleanTemp()
		{
			// The temporary folder is deleted at both the start and the end of an export, so the
			// JPGs last for one export only.
			DirectoryOperationsHelper.SafeDeleteDirectory(_exportDirectory);
		}

		private void CreateTemp()
		{
			DirectoryOperationsHelper.CreateDirectory(_exportDirectory);
		}
	}
}
