/*
 * Smart-filter node that accepts an image only when the base rules allow it and its flag is
 * Picked; unlike the lost and trash nodes it keeps the base removal rules and can be hidden.
 */
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Infrastructure.Enums;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Models.Nodes.SmartFilters
{
    internal class PickedNodeModel : SmartFilterNodeModel
    {
        public override bool CanBeHidden => true;

        public PickedNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager,
            DBSmartFilterWrapper dbSmartFilterWrapper, DBImageSelectWrapper selectQuery)
            : base(type, parent, nodeManager, dbSmartFilterWrapper, selectQuery)
        {
        }

        protected override bool CanAddImage(IDAMImageModel imageModel) =>
            base.CanAddImage(imageModel) && imageModel.ImageFlag == ImageFlagType.Picked;
    }
}
