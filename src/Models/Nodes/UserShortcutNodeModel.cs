/*
 * Shortcut node that stands in for a folder or a collection. It forwards identity, name, image
 * queries, binding, child creation and cache removal to that original node, and takes its sort
 * order from the favorite alias. The constructor subscribes to the original's NodeRemoved event.
 * When that event fires, or when the shortcut is removed, the original is taken out of shortcuts
 * and the handler is detached. Renaming through the shortcut is refused.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class UserShortcutNodeModel : SmartFilterNodeModel
    {
        private readonly DBFavoriteAliasWrapper _favoriteAlias;

        /// <summary>
        /// The folder or collection this shortcut mirrors; it is set once in the constructor and
        /// never replaced.
        /// </summary>
        public CatalogNodeModel OriginalModel { get; }

        public UserShortcutNodeModel(FolderNodeModel folder, CatalogNodeModel parent, INodeManager nodeManager)
            : base(parent, nodeManager)
        {
            OriginalModel = folder.OrThrowIfNull(nameof(folder));
            // The folder must already carry a favorite alias; both checks run before the event
            // subscription, so a failed check leaves nothing subscribed.
            _favoriteAlias = folder.DBFolder.FavoriteAlias.OrThrowIfNull(nameof(DBFolderWrapper.FavoriteAlias));
            OriginalModel.NodeRemoved += OnNodeRemoved;
        }

        public UserShortcutNodeModel(CollectionNodeModel album, CatalogNodeModel parent,
            INodeManager nodeManager) : base(parent, nodeManager)
        {
            OriginalModel = album.OrThrowIfNull(nameof(album));
            _favoriteAlias = album.DBCollection.FavoriteAlias.OrThrowIfNull(nameof(DBCollectionWrapper.FavoriteAlias));
            OriginalModel.NodeRemoved += OnNodeRemoved;
        }

        public override long Id => OriginalModel.Id;
        /// <summary>
        /// Order comes from the alias, not from the original node.
        /// </summary>
        public override float Order => _favoriteAlias.Order;
        public override string Name => OriginalModel.Name;
        public override NodeTypeEnum NodeType => NodeTypeEnum.UserShortcut;
        protected override bool ShowChildImages => true;

        public override void RemoveFromCache() =>
            OriginalModel.RemoveFromCache();
        
        public override Task BindImagesToNodeAsync(List<IDAMImageModel> images) =>
            OriginalModel.BindImagesToNodeAsync(images);
        
        public override void UnbindImagesFromNode(List<IDAMImageModel> images) => 
            OriginalModel.UnbindImagesFromNode(images);
        
        public override void CreateChildNode() =>
            OriginalModel.CreateChildNode();

        public override void AddToShortcuts(DBFavoriteAliasWrapper alias)
        {
            // Passes this shortcut's own alias together with the given one to SetOrder on the
            // favorites manager; the original node is not involved.
            NodeManager.FavoriteShortcutsManager.SetOrder(_favoriteAlias, alias);
        }

        public override void RemoveFromShortcuts()
        {
            OriginalModel.RemoveFromShortcuts();
            OriginalModel.NodeRemoved -= OnNodeRemoved;
        }

        /// <summary>
        /// Completes at once with false instead of starting a rename.
        /// </summary>
        protected override Task<bool> CreateRenameTask(string newName) =>
            Task.FromResult(false);

        public override IEnumerable<IDAMImageModel> GetAllVisibleNodeImages() =>
            OriginalModel.GetAllVisibleNodeImages();

        public override int GetImagesCount() =>
            OriginalModel.GetImagesCount();

        public override bool HasImages() =>
            OriginalModel.HasImages();

        public override DBFavoriteAliasWrapper GetFavoriteAlias() =>
            _favoriteAlias;

        private void OnNodeRemoved(NodeRemovedArgs e)
        {
            RemoveFromShortcuts();
            OriginalModel.NodeRemoved -= OnNodeRemoved;
        }
    }
}
