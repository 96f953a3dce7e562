// Stand-in for Common.Core.Containers (outside editor framework): plain stand-in, the editor's application settings store.
using Common.Core.Containers.Interfaces;
using Common.Core.Interfaces.Settings;

namespace Common.Core.Containers
{
    public static class AppStorages
    {
        public static IAppSettings AppSettings { get; set; } = new AppSettings { ProcessingSettings = new ProcessingSettings() };
    }
}
