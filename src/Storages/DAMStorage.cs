/*
 * Holds the shared in-memory state of the image browser: gallery image models, the current
 * selection, the root catalog nodes, and lazy caches for folders, collections, smart filters,
 * images and paths. The constructor creates every collection and cache. The node properties,
 * SelectedModel, LastImportInfo and DefaultVolume stay null until other code assigns them.
 * ClearCache empties the caches, the gallery and the selection set, but keeps nodes, documents and
 * the selected model.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Common.Collections.Interfaces;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Documents;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Models.Nodes.SmartFilters;
using System.Drawing;
using Sydalin.DAM.Infrastructure.DataModels;

namespace Sydalin.DAM.Core.Storages
{
    /// <summary>
    /// Contains common fields for all Image Browser states.
    /// </summary>
    public class DAMStorage
    {
        #region Properties

        /// <summary>
        /// Gallery image models keyed by string, in a concurrent dictionary so several threads may
        /// add and remove entries.
        /// </summary>
        internal ConcurrentDictionary<string, IDAMImageModel> GalleryImages { get; }

        public IDAMImageModel SelectedModel { get; internal set; }

        /// <summary>
        /// Concurrent set holding the models of a multiple selection, kept apart from
        /// SelectedModel.
        /// </summary>
        internal ConcurrentHashSet<IDAMImageModel> MultiselectedModels { get; }

        internal List<DAMImageDocument> ImageDocumentList { get; set; }

        internal CollectionNodeModel RootCollection { get; set; }

        internal RootFolderNodeModel RootFolder { get; set; }

        internal RootFavoritesNodeModel RootFavoritesNode { get; set; }

        internal CatalogNodeModel CurrentNode { get; set; }

        internal OpenedImagesNodeModel OpenedImagesNodeModel { get; set; }

        internal TrashNodeModel TrashNodeModel { get; set; }

        internal AllPhotosNodeModel AllPhotosNodeModel { get; set; }

        internal RecentlySearchedNodeModel SearchQueriesRootNodeModel { get; set; }

        internal ImportInformationDataModel LastImportInfo { get; set; }

        #region Cache containers

        /// <summary>
        /// This optimizing cache container greatly save time on loading images.
        /// </summary>
        internal IDoubleKeyLazyConcurrentDictionary<long, long, FolderNodeModel> FolderCache { get; }

        /// <summary>
        /// This optimizing cache container greatly save time on loading collection.
        /// </summary>
        internal LazyConcurrentDictionary<long, CollectionNodeModel> CollectionCache { get; }

        /// <summary>
        /// This optimizing cache container greatly save time on loading smart filters.
        /// </summary>
        internal LazyConcurrentDictionary<long, SmartFilterNodeModel> SmartFilterCache { get; }

        /// <summary>
        /// This optimizing cache container greatly save time on loading images.
        /// </summary>
        internal ImagesCache ImageCache { get; }

        public IDoubleKeyLazyConcurrentDictionary<long, string, FolderPathModel> PathCache { get; }

        /// <summary>
        /// The private setter is used only by the constructor; ClearCache empties this list in
        /// place, so references held elsewhere see it emptied.
        /// </summary>
        public ConcurrentList<VolumeModel> Volumes { get; private set; }

        public VolumeModel DefaultVolume { get; internal set; }

        #endregion

        #endregion

        #region Constructors

        public DAMStorage()
        {
            GalleryImages = new ConcurrentDictionary<string, IDAMImageModel>();
            ImageDocumentList = new List<DAMImageDocument>();
            FolderCache = new DoubleKeyLazyConcurrentDictionary<long, long, FolderNodeModel>(false);
            CollectionCache = new LazyConcurrentDictionary<long, CollectionNodeModel>();
            SmartFilterCache = new LazyConcurrentDictionary<long, SmartFilterNodeModel>();
            ImageCache = new ImagesCache();

            MultiselectedModels = new ConcurrentHashSet<IDAMImageModel>();
            PathCache = new DoubleKeyLazyConcurrentDictionary<long, string, FolderPathModel>(false);
            Volumes = new ConcurrentList<VolumeModel>();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Leaves ImageDocumentList, SelectedModel, CurrentNode, the root and special nodes,
        /// LastImportInfo and DefaultVolume as they are, so callers that reset state must clear
        /// those separately.
        /// </summary>
        internal void ClearCache()
        {
            FolderCache.Clear();
            CollectionCache.Clear();
            SmartFilterCache.Clear();
            ImageCache.Clear();
            Volumes.Clear();
            PathCache.Clear();
            GalleryImages.Clear();
            MultiselectedModels.Clear();
        }

        /// <summary>
        /// Returns null when no node is current or the current node is not a FolderNodeModel,
        /// because of the as cast.
        /// </summary>
        internal FolderNodeModel GetSelectedRefFolder()
        {
            return CurrentNode as FolderNodeModel;
        }

        #endregion

        /// <summary>
        /// Shared 256 by 256 size value, readable by any code in the assembly.
        /// </summary>
        internal static readonly Size MinimalSupportedSize = new Size(256, 256);
    }
}
