/*
 * Declares the Prism pub/sub events that the DAM layer exchanges through the event aggregator.
 * Each nested class fixes the payload type its subscribers receive, and none adds members of its
 * own.
 */
using System.Collections.Generic;
using Common.Core.Interfaces;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Prism.Events;

namespace Sydalin.DAM.Core
{
    public static class DAMEvents
    {
        public class GalleryImagesAdded : PubSubEvent<ImagesUpdatedArgs>
        {
        }

        public class GalleryImagesRemoved : PubSubEvent<IReadOnlyCollection<IDAMImageModel>>
        {
        }
        
        public class SelectedImageModelChanged : PubSubEvent<SelectedImageChangedParameters>
        {
        }
        
        public class SelectedNodeModelChanged : PubSubEvent<CatalogNodeModel>
        {
        }

        /// <summary>
        /// The payload is the catalog file path; DAMContainer publishes it after the new catalog
        /// has been reloaded.
        /// </summary>
        public class CatalogChanged : PubSubEvent<string>
        {
        }
        
        /// <summary>
        /// Carries no payload; subscribers are only told that the copied state changed.
        /// </summary>
        public class AdjustmentCopiedStateChanged : PubSubEvent
        {
        }
        
        public class CatalogsHistoryCollectionChanged : PubSubEvent<List<string>>
        {
        }

        /// <summary>
        /// The payload is the newly chosen item height.
        /// </summary>
        public class PreferredItemHeightChanged : PubSubEvent<Enums.PreferredItemHeightEnum>
        {
        }

        public class ImagesTrashedChanged : PubSubEvent<ImagesTrashedArgs>
        {
        }
        
        public class ImagesRemoved : PubSubEvent<ImagesRemovedArgs>
        {
        }

        public class ImportIndexIncremented : PubSubEvent<int>
        {
        }
        
        public class ImageLoadFailed : PubSubEvent<IPropagateExceptionEventArgs<IDAMImageModel>>
        {
        }
        
        public class HistoryLoadFailed : PubSubEvent<IPropagateExceptionEventArgs<IDAMImageModel>>
        {
        }
        
        /// <summary>
        /// The bool payload carries the new visibility.
        /// </summary>
        public class ShortcutVisibilityChanged : PubSubEvent<bool>
        {
        }
        
        public class SearchDialogVisibilityChanged : PubSubEvent<bool>
        {
        }
    }
}
