/*
 * Shared base for the year, month and day calendar nodes. The constructor fixes the node's Id, its
 * images filter and its display Name, which is formatted once with the culture current at
 * construction using each subclass's NameStringFormat. Removal detaches the node from its parent
 * and then removes the parent as well if the parent has no images left, so empty branches fold
 * upward. Cache, binding, child creation and shortcut operations are empty, and renaming throws.
 */
using Sydalin.DAM.Core.DataModels;
using DBCoreWinWrapper;
using DBCoreWinWrapper.Helpers;
using Sydalin.DAM.Core.Enums;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using Common.Localizer;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public abstract class CalendarNodeModel : CatalogNodeModel
    {
        protected DateTimeFormatInfo _dateTimeFormatInfo;
        protected abstract string NameStringFormat { get; }

        public override long Id { get; }
        public override string Name { get; }
        public override CatalogNodeImagesFilter ImagesFilter { get; }
        public override NodeTypeEnum NodeType => NodeTypeEnum.Calendar;
        protected override bool ShowChildImages => true;

        public CalendarNodeModel(
            long id,
            DateTime dateTime,
            CatalogNodeModel parent,
            INodeManager nodeManager,
            Func<CatalogNodeModel, CatalogNodeImagesFilter> imagesFilter = null)
            : base(parent, nodeManager)
        {
            // The factory receives this node before Id, Name and ImagesFilter are assigned, so it
            // must not read them; when no factory is given or it returns null, the base class
            // filter is used.
            var filter = imagesFilter?.Invoke(this);
            if (filter == null)
            {
                filter = base.ImagesFilter;
            }
            ImagesFilter = filter;
            // The culture is captured once, so Name and the culture-based full names do not follow
            // later culture changes.
            _dateTimeFormatInfo = Translator.Instance.GetCurrentCulture().DateTimeFormat;
            
            // NameStringFormat is a virtual property read from the base constructor, so the most
            // derived override decides the text.
            Name = dateTime.Date.ToString(NameStringFormat, _dateTimeFormatInfo);
            Id = id;
        }

        /// <summary>
        /// Order matters: the node leaves its parent before the parent's HasImages check, so that
        /// check no longer counts this node.
        /// </summary>
        public override void Remove()
        {
            Parent.RemoveChild(this);
            base.Remove();

            if (!Parent.HasImages())
            {
                // The cascade stops at a parent whose Remove does nothing, such as
                // AllPhotosNodeModel.
                Parent.Remove();
            }
        }

        public override void RemoveFromCache()
        {
        }

        public override Task BindImagesToNodeAsync(System.Collections.Generic.List<IDAMImageModel> images)
        {
            return Task.CompletedTask;
        }

        public override void UnbindImagesFromNode(System.Collections.Generic.List<IDAMImageModel> images)
        {
        }

        public override void CreateChildNode()
        {
        }

        public override void AddToShortcuts(DBFavoriteAliasWrapper alias)
        {
        }

        public override void RemoveFromShortcuts()
        {
        }

        protected override Task<bool> CreateRenameTask(string newName)
        {
            // Calendar node names come from dates, so renaming is refused with
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
