/*
 * Manages the edit state of catalog images. It builds state settings from the cache folder and a
 * state's guid. It remembers the selected image's state so that SetPreviousState can restore it.
 * It also turns a newly created image state into a database state bound to its resource files,
 * makes that the image's current state and raises StateChanged. CacheCurrentState has to run
 * before SetPreviousState for the restore to apply.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Models.History;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Plugin;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Infrastructure.Interfaces;

namespace Sydalin.DAM.Core.Managers
{
    public class StateManager : IStateManager
    {
        public event Action<ICommonImageInfo, IDAMImageModel> StateChanged;

        private readonly DAMStorage _damStorage;
        private readonly IDAMPathsProvider _pathsProvider;
        private readonly DBContext _dbContext;
        private readonly IDBManager _dbManager;
        private readonly IPluginManager _pluginManager;

        /// <summary>
        /// Set by CacheCurrentState, and left null when the image was in its original state.
        /// </summary>
        private IDBImageStateWrapper _previousDbState;
        private long _currentImageId;
        private bool _isOriginal;

        public StateManager(IPluginManager pluginManager, DAMStorage damStorage, IDAMPathsProvider pathsProvider, DBContext dbContext, IDBManager dbManager)
        {
            _damStorage = damStorage;
            _pathsProvider = pathsProvider;
            _dbContext = dbContext;
            _dbManager = dbManager;
            _pluginManager = pluginManager;
        }

        public StateSettings GetCurrentImageStateSettings()
        {
            return GetImageStateSettings(_damStorage.SelectedModel);
        }

        /// <summary>
        /// A null model, or one without a current state, gives an empty guid string. The cache
        /// folder path is always filled in.
        /// </summary>
        public StateSettings GetImageStateSettings(IDAMImageModel model)
        {
            IDBImageStateWrapper state = model?.CurrentState;
            return new StateSettings(_pathsProvider.GetCacheFolderPath(), state?.Guid ?? "");
        }

        /// <summary>
        /// A null model leaves the earlier cache untouched.
        /// </summary>
        public void CacheCurrentState(IDAMImageModel selectedModel)
        {
            if (selectedModel != null)
            {
                _currentImageId = selectedModel.Id;
                _isOriginal = selectedModel.IsOriginalState;
                _previousDbState = null;
                if (!_isOriginal)
                {
                    _previousDbState = selectedModel.CurrentState;
                }
            }
        }

        /// <summary>
        /// Acts only on the image whose id was cached, and leaves any other image alone. An image
        /// that was original gets a newly created first-step state from the database, because no
        /// earlier state was cached for it. Otherwise the cached state is restored.
        /// </summary>
        public async Task SetPreviousState(IDAMImageModel selectedModel)
        {
            if (selectedModel.Id == _currentImageId)
            {
                if (_isOriginal)
                {
                    IDBImageStateWrapper dbState = await _dbManager.CreateImageStateAsync(Guid.NewGuid().ToString(), HistoryService.FirstStepName, null, null, true, null, 1);
                    selectedModel.SetCurrentState(new ImageStateArgs(dbState, false, true, true));
                }
                else
                {
                    selectedModel.SetCurrentState(new ImageStateArgs(_previousDbState, false, true, true));
                }
            }
        }

        /// <summary>
        /// Does nothing unless both the image and the created state's image info are present. The
        /// crop is serialized against that image's size, and a database state with a new guid is
        /// created for the state file. Each resource name is combined with the app resource folder
        /// before binding. The current state is set before StateChanged is raised, so handlers see
        /// the new state.
        /// </summary>
        public void SetImageState(CreatedImageState imageState, ICropAdjustment cropAdjustment, IDAMImageModel image, IStateSaver stateSaver)
        {
            if (image != null && imageState.Image != null)
            {
                string resourcesFolder = _pathsProvider.GetAppResourcePath();
                var serializedCrop = Common.Core.Models.CropHelper.Serialize(cropAdjustment, imageState.Image.Size);
                IDBImageStateWrapper state = _dbContext.CreateImageState(imageState.FilePath, "", "", Guid.NewGuid().ToString(), false, serializedCrop, 1);

                if (imageState.Resources.HasItems())
                {
                    _dbContext.BindStateWithResources(state, imageState.Resources.Select(x => new OSPath(System.IO.Path.Combine(resourcesFolder, x))));
                }

                // In plugin mode the resource names are also kept on the image model.
                if (_pluginManager.IsPluginMode)
                {
                    image.SetStateResources(imageState.Resources);
                }

                // The state saver decides whether the received state is marked for saving.
                bool isSavingState = stateSaver.IsNeedSaveReceivedState();

                image.SetCurrentState(new ImageStateArgs(state, false, isSavingState, true));
                RaiseStateChanged(imageState.Image, image);
            }
        }

        private void RaiseStateChanged(ICommonImageInfo image, IDAMImageModel imageModel)
        {
            StateChanged?.Invoke(image, imageModel);
        }
    }
}
