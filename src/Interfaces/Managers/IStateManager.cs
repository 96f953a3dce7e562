/*
 * Manages image adjustment states. It reads state settings for a given or the current image,
 * caches a state and restores the previous one, and applies a created state with its crop and an
 * IStateSaver. StateChanged carries image info and the model.
 */
namespace Sydalin.DAM.Core.Interfaces.Managers
{
    using System;
    using System.Threading.Tasks;

    using Common.ImageProcessing.Primitives;

    using Sydalin.DAM.Core.Models;

    public interface IStateManager
    {
        event Action<ICommonImageInfo, IDAMImageModel> StateChanged;

        StateSettings GetImageStateSettings(IDAMImageModel model);

        StateSettings GetCurrentImageStateSettings();

        void CacheCurrentState(IDAMImageModel storageSelectedModel);

        void SetImageState(
            CreatedImageState imageState,
            ICropAdjustment cropAdjustment,
            IDAMImageModel image,
            IStateSaver stateSaver);

        Task SetPreviousState(IDAMImageModel storageSelectedModel);
    }
}
