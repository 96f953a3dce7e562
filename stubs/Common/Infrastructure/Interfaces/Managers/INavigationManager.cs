// Stand-in for Common.Infrastructure.Interfaces.Managers (outside framework): working replacement, the navigation manager contract.
using System.Threading.Tasks;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Managers
{
    public interface INavigationManager
    {
        NavigationToViewEnum GetCurrentModule();

        bool IsCurrentModule(NavigationToViewEnum module);

        Task NavigateToModuleAsync(NavigationToViewEnum module);
    }
}
