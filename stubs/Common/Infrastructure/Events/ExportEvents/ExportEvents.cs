// Stand-in for Common.Infrastructure.Events.ExportEvents (outside framework): working replacement, export events on the Prism aggregator.
using Common.Infrastructure.Enums;
using Prism.Events;

namespace Common.Infrastructure.Events.ExportEvents
{
    public class ExportStarted : PubSubEvent
    {
    }

    public class ExportFinished : PubSubEvent<ExportResultEnum>
    {
    }
}
