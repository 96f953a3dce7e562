/*
 * Holds one gallery event, created in the constructor, that carries the multi-select count as an
 * int.
 */
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Mediators;

namespace Sydalin.DAM.Core.Mediators
{
	public class GalleryEventsGroup
	{
		public IEventMediatorEvent<int> MultiSelectCountChanged
		{
			get;
		}

		public GalleryEventsGroup()
		{
			MultiSelectCountChanged = new EventMediatorEvent<int>();
		}
	}
}
