using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.Logics
{
    /// <summary>
    /// Switches the editor to the crop module, as the Crop tool command asks.
    /// </summary>
    public class CropSelector : ICropSelector
    {
        public void GoToCrop()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Crop);
        }
    }
}
