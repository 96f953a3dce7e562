// Stand-in for Common.Infrastructure.Interfaces.Managers (outside framework): working replacement, the navigation manager contract.
using System.Threading.Tasks;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Managers
{
    public interface INavigationManager
    {
        bool IsCurrentModule(NavigationToViewEnum module);
    }
}
