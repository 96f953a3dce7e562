// Stand-in for Sydalin.Core.Interfaces (outside editor host): plain stand-in, the account manager interface as the library's AccountManager implements it.
using System.Threading.Tasks;

namespace Sydalin.Core.Interfaces
{
    public interface IAccountManager
    {
    }
}
