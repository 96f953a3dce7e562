// Stand-in for Common.Core.Events.DocumentEvents (outside editor framework): plain stand-in, the editor's document events (Prism).
global using DocumentEvents = Common.Core.Events.DocumentEvents;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Prism.Events;

namespace Common.Core.Events.DocumentEvents
{
    public class DocumentUnloaded : PubSubEvent
    {
    }

    public class EditingEnabledChanged : PubSubEvent<bool>
    {
    }

    public class FilmStripVisibilityChanged : PubSubEvent<bool>
    {
    }

    public class ImageLoadStateChanged : PubSubEvent<ImageLoadState>
    {
    }

    public class NewDocumentCreated : PubSubEvent<IImageDocument>
    {
    }
}
