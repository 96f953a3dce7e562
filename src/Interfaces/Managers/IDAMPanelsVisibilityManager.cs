/*
 * Reports whether search is visible and receives notice of navigation to a module view.
 */
using Common.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Interfaces.Managers
{
    public interface IDAMPanelsVisibilityManager
    {
        bool IsSearchVisible { get; }

        void OnNavigateToModule(NavigationToViewEnum view);
    }
}
