/*
 * Groups raw/JPG pair events. The display-option event is created once in the constructor and
 * exposed get-only, so publishers and subscribers share that one instance.
 */
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Mediators;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Mediators
{
    public class RawJpgPairEventsGroup
    {
        public RawJpgPairEventsGroup()
        {
            RawJpgPairDisplayOptionChanged = new EventMediatorEvent<RawJpgPairDisplayOptions>();
        }

        public IEventMediatorEvent<RawJpgPairDisplayOptions> RawJpgPairDisplayOptionChanged { get; }
    }
}
