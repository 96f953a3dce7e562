/*
 * Keeps the gallery item height in step with the saved setting. The constructor pushes the stored
 * height to the gallery manager, and Zoom saves a new height and publishes it on the event
 * aggregator.
 */
using System.Threading;
using Sydalin.DAM.Core.Enums;
using Prism.Events;
using Sydalin.DAM.Core.Settings;
using Common.Infrastructure.Logics;

namespace Sydalin.DAM.Core.Managers
{
    public class PreferredItemHeightManager
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly GalleryManager _galleryManager;

        public PreferredItemHeightManager(GalleryManager galleryManager)
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _galleryManager = galleryManager;
            _galleryManager.SetPreferredItemHeight(SettingsProvider.DAMSettings.SelectedGalleryItemHeight);
        }

        public void Zoom(PreferredItemHeightEnum preferredHeight, CancellationToken cancellationToken)
        {
            PreferredItemHeightEnum oldHeight = SettingsProvider.DAMSettings.SelectedGalleryItemHeight;
            
            // Choosing the current height again neither writes the setting nor raises the event.
            if (preferredHeight != oldHeight)
            {
                SettingsProvider.DAMSettings.SelectedGalleryItemHeight = preferredHeight;
                // Subscribers learn the new height only through this event; the gallery manager
                // isn't called here.
                _eventAggregator.GetEvent<DAMEvents.PreferredItemHeightChanged>().Publish(preferredHeight);
            }
        }
    }
}
