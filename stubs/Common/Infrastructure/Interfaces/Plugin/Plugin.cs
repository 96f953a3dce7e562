// Stand-in for Common.Infrastructure.Interfaces.Plugin (outside framework): working replacement, the plug-in manager contracts.
using System.Collections.Generic;

namespace Common.Infrastructure.Interfaces.Plugin
{
    public interface IPluginManager
    {
        bool IsPluginMode { get; }

        void Initialize(IReadOnlyCollection<string> arguments);
    }

    public interface IPluginHelper
    {
        bool IsPluginMode { get; }
    }
}
