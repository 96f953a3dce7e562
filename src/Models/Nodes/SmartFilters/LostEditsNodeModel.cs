/*
 * Keeps a smart-filter node of lost images: an image enters only while IsLost is set and leaves
 * only once it is no longer lost. Each add or remove is mirrored into a private raw/JPEG pair
 * processor. The node is visible only while it holds images, and hiding it while it is the current
 * node moves navigation to the all-photos collection.
 */
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using Sydalin.DAM.Core.Models.Filtering.ImagesFilters;
using Sydalin.DAM.Core.Settings;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Models.Nodes.SmartFilters
{
    public class LostEditsNodeModel : SmartFilterNodeModel
    {
        private readonly IRawJpgPairProcessor _pairProcessor = new RawJpgPairProcessor();

        internal LostEditsNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager,
            DBSmartFilterWrapper dbSmartFilterWrapper, DBImageSelectWrapper selectQuery)
            : base(type, parent, nodeManager, dbSmartFilterWrapper, selectQuery)
        {
        }

        public override bool CanDragImages => false;

        protected override bool CanAddImage(IDAMImageModel imageModel) =>
            imageModel != null && imageModel.IsLost;

        /// <summary>
        /// Together with CanAddImage, a lost image cannot be removed, so it stays listed until
        /// IsLost is cleared.
        /// </summary>
        protected override bool CanRemoveImage(IDAMImageModel imageModel) =>
            base.CanRemoveImage(imageModel) && !imageModel.IsLost;

        protected override bool RemoveImage(IDAMImageModel imageModel)
        {
            var isRemoved = base.RemoveImage(imageModel);

            if (isRemoved)
            {
                // Pair bookkeeping runs only after the base removal succeeded; an image whose
                // processor is this instance is unpaired, and any other is only forgotten.
                if (ReferenceEquals(imageModel.RawJpgPairProcessor, _pairProcessor))
                {
                    _pairProcessor.TryUnpair(imageModel);
                }
                else
                {
                    _pairProcessor.Forget(imageModel);
                }
            }

            return isRemoved;
        }

        protected override void AddImage(IDAMImageModel imageModel)
        {
            base.AddImage(imageModel);
            _pairProcessor.TryPair(imageModel);
        }

        public override bool IsVisible => Images.Count != 0;

        public override void ChangeVisibility(bool isVisible)
        {
            RaiseVisibilityChanged(isVisible);

            if (!isVisible && NodeManager.CurrentNode is LostEditsNodeModel)
            {
                NavigateAllPhotosCollection();
            }
        }
    }
}
