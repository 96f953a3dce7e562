// Stand-in for Common.UI.Popups.PopupEvents (outside UI library): working replacement, Prism events as src/ uses them.
using Prism.Events;

namespace Common.UI.Popups.PopupEvents
{
    public class PopupEnableChangedEvent : PubSubEvent<SelectActionView>
    {
    }

    public class PopupShareExecuteEvent : PubSubEvent<bool>
    {
    }
}
