// Stand-in for Common.Core.Events (outside editor framework): plain stand-in, the editor's history events (Prism).
using Prism.Events;

namespace Common.Core.Events
{
    public static class HistoryEvents
    {
        /// <summary>A document's history was loaded.</summary>
        public class HistoryLoaded : PubSubEvent
        {
        }
    }
}
