/*
 * A calendar node with an empty name and name format that reports itself as never visible while
 * allowing hiding; it is built on the base calendar node with fixed arguments.
 */
using System;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class HiddenNodeModel: CalendarNodeModel
    {
        protected override string NameStringFormat => "";
        public override string Name { get; }

        public override bool CanBeHidden => true;
        public override bool IsVisible => false;

        public HiddenNodeModel(CatalogNodeModel parent, INodeManager nodeManager, Func<CatalogNodeModel, CatalogNodeImagesFilter> imagesFilter = null):
            base(0, DateTime.Now, parent, nodeManager,imagesFilter)
        {
            Name = string.Empty;
        }
    }
}
