/*
 * Smart-filter node that accepts an image only when the base rules allow it and its flag is
 * Rejected.
 */
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Infrastructure.Enums;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Models.Nodes.SmartFilters
{
    internal class RejectedNodeModel : SmartFilterNodeModel
    {
        /// <summary>
        /// Builds the node around an existing stored smart filter, without a default type or select
        /// query.
        /// </summary>
        public RejectedNodeModel(DBSmartFilterWrapper dbSmartFilter, CatalogNodeModel parent,
            INodeManager nodeManager)
            : base(dbSmartFilter, parent, nodeManager)
        {
        }

        /// <summary>
        /// Builds the node as one of the default smart filters, with its own select query.
        /// </summary>
        public RejectedNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager,
                                 DBSmartFilterWrapper dbSmartFilterWrapper,
                                 DBImageSelectWrapper selectQuery)
            : base(type, parent, nodeManager, dbSmartFilterWrapper, selectQuery)
        {
        }

        protected override bool CanAddImage(IDAMImageModel imageModel) =>
            base.CanAddImage(imageModel) && imageModel.ImageFlag == ImageFlagType.Rejected;
    }
}
