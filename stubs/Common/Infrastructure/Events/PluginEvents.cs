// Stand-in for Common.Infrastructure.Events (outside framework): working replacement, plug-in events on the Prism aggregator.
using Common.Plugin;
using Prism.Events;

namespace Common.Infrastructure.Events
{
    public static class PluginEvents
    {
        public class ExportToPlugin : PubSubEvent<PluginParameterPipe>
        {
        }
    }
}
