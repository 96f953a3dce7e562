// Stand-in for Common.Infrastructure.Events.LicenseEvents (outside framework): working replacement, licence events on the Prism aggregator.
using Prism.Events;

namespace Common.Infrastructure.Events.LicenseEvents
{
    public class TrialChanged : PubSubEvent
    {
    }
}
