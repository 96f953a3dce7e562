/*
 * Serves as the root node for favorites. It holds UserShortcutNodeModel children that wrap folders
 * or albums, and raises events when shortcuts are added, removed or reordered. Adding wraps the
 * target and appends it as a child before ShortcutAdded fires. Removal finds the shortcut through
 * its OriginalModel.
 */
using System;
using System.Linq;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Intefaces;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Nodes;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class RootFavoritesNodeModel : SmartFilterNodeModel
    {
        public event Action<UserShortcutNodeModel> ShortcutAdded;
        public event Action<CatalogNodeModel> ShortcutRemoved;
        public event Action ChildrenOrderChanged;

        public RootFavoritesNodeModel(INodeManager nodeManager, DBSmartFilterWrapper smartFilterWrapper, DBImageSelectWrapper selectQuery)
            : base(DefaultSmartFiltersEnum.Root, null, nodeManager, smartFilterWrapper, selectQuery)
        {
        }

        public void AddShortcut(FolderNodeModel folder)
        {
            var userShortcut = new UserShortcutNodeModel(folder, this, NodeManager);
            AddShortcut(userShortcut);
        }

        public void AddShortcut(CollectionNodeModel album)
        {
            var userShortcut = new UserShortcutNodeModel(album, this, NodeManager);
            AddChild(userShortcut);
            ShortcutAdded?.Invoke(userShortcut);
        }

        public void RemoveShortcut(CatalogNodeModel model)
        {
            // Searches a copy of Children. If no shortcut wraps the model, RemoveChild receives
            // null, and ShortcutRemoved fires only when RemoveChild reports a removal.
            var shortcut = Children.GetSafeCopy().OfType<UserShortcutNodeModel>().FirstOrDefault(x => x.OriginalModel == model);
            if (RemoveChild(shortcut))
            {
                ShortcutRemoved?.Invoke(shortcut);
            }
        }

        /// <summary>
        /// The root node itself cannot be removed from shortcuts.
        /// </summary>
        public override void RemoveFromShortcuts()
        {
            throw new NotSupportedException();
        }

        private void AddShortcut(UserShortcutNodeModel userShortcutNodeModel)
        {
            AddChild(userShortcutNodeModel);
            ShortcutAdded?.Invoke(userShortcutNodeModel);
        }

        /// <summary>
        /// Only notifies listeners; the children are not reordered here.
        /// </summary>
        public void RefreshOrder()
        {
            ChildrenOrderChanged?.Invoke();
        }
    }
}
