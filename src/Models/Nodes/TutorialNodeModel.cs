/*
 * A smart-filter node that collects tutorial images, keeps raw and JPEG files among them paired,
 * and shows itself only while it holds images. Images enter through CanAddImage and AddImage and
 * leave through RemoveImage and ClearImages. Each of these steps updates this node's own pair
 * processor. Hiding the node while a tutorial node is current sends navigation to the all-photos
 * collection.
 */
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Models.Nodes
{
    internal class TutorialNodeModel : SmartFilterNodeModel
    {
        private readonly ISmartFilterNameConverter _smartFilterNameConverter;
        public override bool CanDragImages => false;

        public override bool IsVisible => Images.Count != 0;

        public override string Name => GetName();
        
        private readonly IRawJpgPairProcessor _pairProcessor = new RawJpgPairProcessor();

        public TutorialNodeModel(DefaultSmartFiltersEnum type,
            CatalogNodeModel parent,
            INodeManager nodeManager, 
            DBSmartFilterWrapper dbSmartFilterWrapper, 
            DBImageSelectWrapper selectQuery,
            ISmartFilterNameConverter smartFilterNameConverter
            ) :
            base(type,parent,nodeManager,dbSmartFilterWrapper,selectQuery)
        {
            _smartFilterNameConverter = smartFilterNameConverter;
        }
        
        protected override bool CanAddImage(IDAMImageModel imageModel)
        {
            // An image qualifies when it has a nonzero TutorialId and is neither lost nor trashed.
            return imageModel != null &&
                imageModel.TutorialId != 0 &&
                !imageModel.IsLost &&
                !imageModel.IsTrashed;
        }

        public override int GetImagesCount()
        {
            return Images.Count;
        }

        public override bool HasImages()
        {
            return GetImagesCount() > 0;
        }

        protected override void AddImage(IDAMImageModel imageModel)
        {
            base.AddImage(imageModel);
            _pairProcessor.TryPair(imageModel);
        }

        protected override bool RemoveImage(IDAMImageModel imageModel)
        {
            var ret = base.RemoveImage(imageModel);
            if (ret)
            {
                // An image paired by this node's processor is unpaired; any other removed image is
                // only forgotten by the processor.
                if (imageModel.RawJpgPairProcessor == _pairProcessor)
                {
                    _pairProcessor.TryUnpair(imageModel);
                    return ret;
                }
                _pairProcessor.Forget(imageModel);
            }
            return ret;
        }

        protected override void ClearImages()
        {
            base.ClearImages();
            _pairProcessor.Clear();
        }

        private string GetName()
        {
            // Returns null when no name converter was supplied.
            return _smartFilterNameConverter?.GetName(this);
        }

        public override void ChangeVisibility(bool isVisible)
        {
            RaiseVisibilityChanged(isVisible);

            // The check is on the type of the current node, so it applies when any tutorial node
            // is current, not only this one.
            if (!isVisible && NodeManager.CurrentNode is TutorialNodeModel)
            {
                NavigateAllPhotosCollection();
            }
        }
    }
}
