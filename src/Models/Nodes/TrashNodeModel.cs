/*
 * Smart-filter node for trashed images that are not lost, so a lost image is left out even when it
 * is trashed. Like the lost-edits node, it keeps a private raw/JPEG pair processor in step with
 * its contents. Its count and has-images checks include only images that still exist.
 */
using System.Linq;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using Sydalin.DAM.Core.Models.Filtering.ImagesFilters;
using Sydalin.DAM.Core.Settings;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Models.Nodes
{
    internal class TrashNodeModel : SmartFilterNodeModel
    {
        private CatalogNodeImagesSingleFilter _imagesFilter;
        private readonly IRawJpgPairProcessor _pairProcessor = new RawJpgPairProcessor();

        public TrashNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager,
                              DBSmartFilterWrapper dbSmartFilterWrapper,
                              DBImageSelectWrapper selectQuery)
            : base(type, parent, nodeManager, dbSmartFilterWrapper, selectQuery)
        {
        }

        /// <summary>
        /// Created on first read from the current DAM settings and this node's ExtendedId, then
        /// reused.
        /// </summary>
        public override CatalogNodeImagesFilter ImagesFilter => 
            _imagesFilter ?? (_imagesFilter = new TrashImagesFilter(SettingsProvider.DAMSettings, ExtendedId));

        public override bool CanDragImages =>
            false;
        
        protected override bool CanAddImage(IDAMImageModel imageModel) =>
            imageModel != null && imageModel.IsTrashed && !imageModel.IsLost;

        /// <summary>
        /// Counts by enumerating every image and calling GetIsImageExist, so a listed image whose
        /// file is gone is not counted; HasImages depends on this.
        /// </summary>
        public override int GetImagesCount() =>
            Images.Where(image => image.GetIsImageExist()).Count();

        public override bool HasImages() => 
            GetImagesCount() > 0;

        protected override void AddImage(IDAMImageModel imageModel)
        {
            base.AddImage(imageModel);
            _pairProcessor.TryPair(imageModel);
        }

        protected override bool RemoveImage(IDAMImageModel imageModel)
        {
            var result = base.RemoveImage(imageModel);

            if (result)
            {
                if (ReferenceEquals(imageModel.RawJpgPairProcessor, _pairProcessor))
                {
                    _pairProcessor.TryUnpair(imageModel);
                }
                else
                {
                    _pairProcessor.Forget(imageModel);
                }
            }

            return result;
        }

        /// <summary>
        /// The pair processor is cleared together with the images, so no pairing state outlives
        /// them.
        /// </summary>
        protected override void ClearImages()
        {
            base.ClearImages();
            _pairProcessor.Clear();
        }
    }
}
