// Stand-in for Common.Settings.Trace (outside framework): working replacement, debug settings kept in memory (all off by default).
namespace Common.Settings.Trace
{
    public class GlobalDebugSettings
    {
        public bool ShowCatalogNotFoundAlert { get; set; }
    }

    public class DebugSettings
    {
        public GlobalDebugSettings GlobalSettings { get; } = new GlobalDebugSettings();
    }

    public interface IDebugSettingsProvider
    {
        DebugSettings GetSettings();
    }

    public class DebugSettingsProvider : IDebugSettingsProvider
    {
        private readonly DebugSettings _settings = new DebugSettings();

        public DebugSettings GetSettings()
        {
            return _settings;
        }
    }
}
