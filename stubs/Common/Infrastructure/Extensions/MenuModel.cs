// Stand-in for Common.Infrastructure.Extensions.MenuModel (the host's main menu): plain stand-in, the host has no plug-in manager here.
namespace Common.Infrastructure.Extensions
{
    public class MenuModel
    {
        public bool CanShowPluginManager()
        {
            return false;
        }

        public void ShowPluginManager()
        {
        }
    }
}
