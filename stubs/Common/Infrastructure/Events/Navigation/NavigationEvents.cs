// Stand-in for Common.Infrastructure.Events.Navigation (outside framework): working replacement, navigation events on the Prism aggregator.
using Common.Infrastructure.Enums;
using Prism.Events;

namespace Common.Infrastructure.Events.Navigation
{
    public class NavigationToModuleEvent : PubSubEvent<NavigationToViewEnum>
    {
    }

    public class NavigationToModuleRightPanelEvent : PubSubEvent<NavigationToViewRightPanelEnum>
    {
    }

    public class ResetNavigationEvent : PubSubEvent
    {
    }
}
