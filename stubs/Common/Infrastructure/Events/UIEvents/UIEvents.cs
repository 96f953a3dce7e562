// Stand-in for Common.Infrastructure.Events.UIEvents (outside framework): working replacement, UI events on the Prism aggregator.
using Common.Infrastructure.DataModels;
using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    public class ShowProgress : PubSubEvent<ProgressInfo>
    {
    }

    public class HideProgress : PubSubEvent
    {
    }

    public class CancelProgress : PubSubEvent
    {
    }

    public class StartImportFolder : PubSubEvent
    {
    }

    public class FinishImportFolder : PubSubEvent
    {
    }

    public class HideOnboarding : PubSubEvent
    {
    }

    public class EvderiaAccountLogout : PubSubEvent
    {
    }

    public class UserNameChanged : PubSubEvent<string>
    {
    }
}
