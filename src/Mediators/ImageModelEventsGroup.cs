/*
 * Bundles the events raised about image models: rating, flag and colour updates, plus sets of
 * changed, first-changed, newly added, lost-updated and EXIF-written images. Unlike the command
 * managers, all eight events are created eagerly in the constructor. The properties are get-only,
 * so they can't be reassigned, and a publisher and a subscriber holding the same group always
 * share one event object.
 */
#region Usings

using System.Collections.Generic;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Mediators;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Infrastructure.Enums;

#endregion

namespace Sydalin.DAM.Core.Mediators
{
    public class ImageModelEventsGroup
    {
        public IEventMediatorEvent<int> RatingUpdated { get; }
        public IEventMediatorEvent<ImageFlagType> FlagUpdated { get; }
        public IEventMediatorEvent<ImageColorType> ColorUpdated { get; }
        public IEventMediatorEvent<IReadOnlyCollection<IDAMImageModel>> ImagesChanged { get; }
        /// <summary>
        /// Carries a single model rather than a collection, unlike the other image-set events.
        /// </summary>
        public IEventMediatorEvent<IDAMImageModel> ImageFirstlyChanged { get; }

        public IEventMediatorEvent<IReadOnlyCollection<IDAMImageModel>> NewImagesAdded { get; }
        public IEventMediatorEvent<IReadOnlyCollection<IDAMImageModel>> LostUpdated { get; }
        /// <summary>
        /// Carries the images whose EXIF data was just written to the catalog.
        /// </summary>
        public IEventMediatorEvent<IReadOnlyCollection<IDAMImageModel>> ExivDataUpdated { get; }

        /// <summary>
        /// Because every event is assigned here, no property of the group is null after
        /// construction.
        /// </summary>
        public ImageModelEventsGroup()
        {
            RatingUpdated = new EventMediatorEvent<int>();
            FlagUpdated = new EventMediatorEvent<ImageFlagType>();
            ColorUpdated = new EventMediatorEvent<ImageColorType>();
            ImagesChanged = new EventMediatorEvent<IReadOnlyCollection<IDAMImageModel>>();
            ImageFirstlyChanged = new EventMediatorEvent<IDAMImageModel>();
            NewImagesAdded = new EventMediatorEvent<IReadOnlyCollection<IDAMImageModel>>();
            LostUpdated = new EventMediatorEvent<IReadOnlyCollection<IDAMImageModel>>();
            ExivDataUpdated = new EventMediatorEvent<IReadOnlyCollection<IDAMImageModel>>();
        }
    }
}
