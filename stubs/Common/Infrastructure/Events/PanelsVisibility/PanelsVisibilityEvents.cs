// Stand-in for Common.Infrastructure.Events.PanelsVisibility (outside framework): working replacement, panel visibility events on the Prism aggregator.
using Prism.Events;

namespace Common.Infrastructure.Events.PanelsVisibility
{
    public class PanelsVisibilityChanged : PubSubEvent<bool>
    {
    }

    public class RightPanelVisibilityChanged : PubSubEvent<bool>
    {
    }

    public class LeftPanelVisibilityChanged : PubSubEvent<bool>
    {
    }

    public class PresetsPanelVisibilityChanged : PubSubEvent<bool>
    {
    }

    public class ImageAttributesPanelVisibilityChanged : PubSubEvent<bool>
    {
    }

    public class FiltersPanelVisibilityChanged : PubSubEvent<bool>
    {
    }
}
