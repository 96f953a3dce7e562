using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using Common.Core.Events;
using Common.Core.Interfaces;
using Common.Files.Helpers;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Logics.Tasks;
using Common.Infrastructure.Mediators;
using Common.Plugin;
using Common.Settings.Trace;
using DBCoreWinWrapper;
using Sydalin.Core.Storages;
using Sydalin.DAM.Core.Containers;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Core.Storages;
using Prism.Events;

namespace Sydalin.DAM.Core.Documents
{
	/// <summary>Class with logic of loading the image</summary>
	public class DAMLoader
	{
		#region Locks
		/// <summary>Object for synchronization the image load</summary>
		private readonly object _loadingLock = new object();

		/// <summary>Object for synchronization the image cancel load</summary>
		private readonly object _cancelLock = new object();
		#endregion

		#region Consts
		/// <summary>The amount of time in milliseconds for which document will be loaded in DAM</summary>
		private const int _documentLoadDelayMilliseconds = 400;
		#endregion

		#region Members
		/// <summary>The source for exiting process of <see cref="DAMLoader" /></summary>
		private CancellationTokenSource _cancellationTokenSource;

		/// <summary>The instance of <see cref="DAMLoadModel" /></summary>
		private DAMLoadModel _loadModel;

		/// <summary>Contains image model that currently loading</summary>
		private IDAMImageModel _modelToLoad;

		/// <summary>The instance of <see cref="System.Threading.Timer" /></summary>
		private Timer _timer;
		#endregion

		#region Dependencies
		/// <summary>Image reader</summary>
		private readonly IImageReaderWrapper _imageReader;

		/// <summary>Image loader</summary>
		private readonly IImageLoader _imageLoader;

		/// <summary>The instance of <see cref="Prism.Events.IEventAggregator"/></summary>
		private readonly IEventAggregator _eventAggregator;

		/// <summary>The instance of <see cref="IDebugSettingsProvider"/></summary>
		private readonly IDebugSettingsProvider _debugSettingsProvider;

		/// <summary>The instance of <see cref="DAMContainer"/></summary>
		private readonly DAMContainer _container;

		/// <summary>The instance of <see cref="GalleryManager"/></summary>
		private readonly GalleryManager _galleryManager;

		/// <summary>The instance of <see cref="DAMStorage"/></summary>
		private readonly DAMStorage _storage;

		/// <summary>The instance of <see cref="SydalinStorage"/></summary>
		private readonly SydalinStorage _sydalinStorage;
		#endregion

		/// <summary>Gets or sets cancellation token source</summary>
		private CancellationTokenSource CancellationSource
		{
			// The source is read and replaced under its own lock, so a timer thread creating a new
			// source and a UI thread cancelling the old one see a whole reference, not a torn
			// swap.
			get { lock (_cancelLock) { return _cancellationTokenSource; } }
			set { lock (_cancelLock) { _cancellationTokenSource = value; } }
		}

		/// <summary>
		///   Initializes new instance of <see cref = "DAMLoader" />
		/// </summary>
		/// <param name="container">The instance of <see cref="DAMContainer" /></param>
		public DAMLoader(IImageReaderWrapper imageReader, IImageLoader imageLoader,
			DAMContainer container, IEventAggregator eventAggregator, IDebugSettingsProvider debugSettingsProvider)
		{
			_imageReader = imageReader.OrThrowIfNull(nameof(imageReader));
			_imageLoader = imageLoader.OrThrowIfNull(nameof(imageLoader));
			_container = container.OrThrowIfNull(nameof(container));
			_debugSettingsProvider = debugSettingsProvider.OrThrowIfNull(nameof(debugSettingsProvider));

			_galleryManager = container.GalleryManager;
			_storage = container.Storage;
			_sydalinStorage = container.SydalinStorage;
			_container = container;
			_eventAggregator = eventAggregator;

			// Wiring the shared Open command here means whichever loader was built last receives
			// every Open action and can-execute query.
			var command = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands;
			command.Open.ActionExecute = LoadSelectedFile;
			command.Open.FunctionCanExecute = CanLoadFiles;
		}

		private bool CanLoadFiles()
		{
			return _storage.SelectedModel != null;
		}

		/// <summary>Removes the current state of the image with the specified identifier and reloads it</summary>
		/// <param name="model">Image to remove current state</param>
		/// <returns>True if succeeded</returns>
		public bool TryRemoveCurrentStateAndReload(IDAMImageModel model)
		{
			// One operation is undone before the state is dropped, even when no file can be loaded
			// and the state removal is then skipped.
			if (_container.OperationManager.CanUndo())
			{
				_container.OperationManager.Undo();
			}

			if (CanLoadFiles())
			{
				// The current state is dropped from the list and the shortened list is written
				// back to the database before the reload, so the reload starts from the previous
				// state.
				var currentState = model.CurrentState;
				model.States.Remove(currentState);
				_container.DBManager.SetImageStates(model, model.States);

				Load(_imageReader, _imageLoader, model);
			}

			return true;
		}

		/// <summary>Clears the image history and reloads it</summary>
		/// <param name="model">Image to remove history</param>
		/// <returns>True if succeeded</returns>
		public bool TryClearImageHistoryAndReload(IDAMImageModel model)
		{
			if (CanLoadFiles())
			{
				_container.OperationManager.Remove(model);
				// Only the first state is kept, as the original; with no states at all the stored
				// list is left untouched and the image is still reloaded.
				var originalState = model.States.FirstOrDefault();

				if (originalState != null)
				{
					model.States = new List<IDBImageStateWrapper> { originalState };
					_container.DBManager.SetImageStates(model, model.States);
				}

				Load(_imageReader, _imageLoader, model);
			}

			return true;
		}

		/// <summary>
		/// Selects image document for editing
		/// </summary>
		public void LoadSelectedFile()
		{
			LoadFile(_imageReader, _imageLoader, _storage.SelectedModel);
		}

		/// <summary>
		/// Loads image that was loaded in previous application session
		/// </summary>
		public void LoadImageFromSetting()
		{
			var docGuid = SettingsProvider.DAMSettings.SelectedDocumentGuid;
			if (SettingsProvider.DAMSettings.SelectedViewMode == ViewModesEnum.FullView &&
				_storage.ImageCache.TryGetImageModelByGuid(docGuid, out var selectedModel))
			{
				// Selection and loading go together here, so the image is selected before it is
				// loaded.
				_galleryManager.SelectImage(selectedModel, null, true);// because selection and loading here are complementary actions
				LoadFile(_imageReader, _imageLoader, selectedModel);
			}
		}

		/// <summary>
		/// Loads and renders the image
		/// </summary>
		/// <param name="imageReader"></param>
		/// <param name="imageLoader"></param>
		/// <param name="model">Contains image information</param>
		/// <param name="withDelay">Load image with delay period to smooth UI</param>
		public void LoadFile(IImageReaderWrapper imageReader, IImageLoader imageLoader, IDAMImageModel model, bool withDelay = true)
		{
			// Asking again for the image already open and not cleaned does nothing, so a repeated
			// click neither reloads nor navigates.
			if (model == null || (model.Guid == _sydalinStorage.CurrentImageDocument?.Guid && _sydalinStorage.CurrentImageDocument?.IsDocumentCleaned == false))
			{
				return;
			}

			NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.ImageEditor2);

			// Use a delay for more smooth experience of selection image
			if (!withDelay)
			{
				// Any pending or running load is cancelled first, in both branches, so at most one
				// load is in flight.
				CancelLoad();
				Load(imageReader, imageLoader, model);
			}
			else
			{
				CancelLoad();

				lock (_loadingLock)
				{
					// Only the latest model is kept; each new selection within 400 ms replaces it
					// and pushes the timer back, so clicking through five photos quickly loads
					// just the last.
					_modelToLoad = model;
					RestartTimer(imageReader, imageLoader);
				}
			}
		}

		/// <summary>Cancels current load operation</summary>
		public void CancelLoad()
		{
			// The token is cancelled before taking the loading lock, so work holding that lock can
			// see the cancellation.
			CancellationSource?.Cancel();

			lock (_loadingLock)
			{
				_eventAggregator.GetEvent<DocumentEvents.DocumentUnloaded>().Publish();
				_modelToLoad = null;

				// The timer is pushed back rather than stopped; since the pending model was
				// cleared just above, a firing then finds null and Load returns without loading.
				_timer?.Change(_documentLoadDelayMilliseconds, Timeout.Infinite);
				// This passes the old, now cancelled token, so the preview reprioritisation inside
				// Cancel is asked with a cancelled token.
				_loadModel?.Cancel(CancellationSource.Token);
			}
		}

		private void Load(IImageReaderWrapper imageReader, IImageLoader imageLoader, IDAMImageModel imageModel)
		{
			if (imageModel == null)
			{
				return;
			}

			// A fresh source per load, so cancelling the previous load does not cancel this one.
			CancellationSource = new CancellationTokenSource();

			lock (_loadingLock)
			{
				_loadModel = new DAMLoadModel(_container, imageModel, imageReader, imageLoader, _debugSettingsProvider);
				_loadModel.LoadFile(CancellationSource.Token);
			}
		}

		private void RestartTimer(IImageReaderWrapper imageReader, IImageLoader imageLoader)
		{
			if (_timer == null)
			{
				// The timer is made once and reused; its callback reads the pending model when it
				// fires, not when it is armed, and runs on a thread-pool thread.
				_timer = new Timer(_ => Load(imageReader, imageLoader, _modelToLoad));
			}

			_timer.Change(_documentLoadDelayMilliseconds, Timeout.Infinite);
		}
	}
}
