/*
 * Provides the smart-filter node for images whose IsOpened flag is set. Images are admitted and
 * rechecked by that flag alone, on top of the base rules. Each batch returned by the base add is
 * announced to ImportForQuickEditsManager as images without a folder and then validated through
 * the images manager. The name comes from the name converter on every read, and the filter is an
 * OpenedImagesFilter built once.
 */
using System.Collections.Generic;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models.Filtering;
using Sydalin.DAM.Core.Models.Filtering.ImagesFilters;
using Sydalin.DAM.Core.Settings;

namespace Sydalin.DAM.Core.Models.Nodes
{
    internal class OpenedImagesNodeModel: SmartFilterNodeModel
    {
        private readonly ISmartFilterNameConverter _smartFilterNameConverter;
        private readonly IImagesManager _imagesManager;

        private CatalogNodeImagesFilter _imagesFilter;

        public override Common.Infrastructure.Enums.NodeTypeEnum NodeType => Common.Infrastructure.Enums.NodeTypeEnum.OpenedImages;

        public OpenedImagesNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager, IImagesManager imagesManager, ISmartFilterNameConverter smartFilterNameConverter, DBSmartFilterWrapper dbSmartFilterWrapper, DBImageSelectWrapper selectQuery) : base(type, parent, nodeManager, dbSmartFilterWrapper, selectQuery)
        {
            // The images manager is needed because every added batch is validated through it. The
            // name converter may be null, in which case Name returns null.
            _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));
            _smartFilterNameConverter = smartFilterNameConverter;
        }

        protected override bool CanAddImage(IDAMImageModel imageModel)
        {
            return base.CanAddImage(imageModel) && imageModel.IsOpened;
        }

        public override CatalogNodeImagesFilter ImagesFilter => _imagesFilter ?? (_imagesFilter = CreateImagesFilter(this));

        public override string Name => GetName();

        protected override IReadOnlyCollection<IDAMImageModel> TryAddImagesRange(IEnumerable<IDAMImageModel> images)
        {
            // Only the images returned by the base call are announced and validated, not the whole
            // input sequence.
            var newImages = base.TryAddImagesRange(images);

            NodeManager.ImportForQuickEditsManager.RaiseImagesWithoutFolderAdded(newImages);

            // Validation runs with CancellationToken.None, so nothing here can cancel it.
            _imagesManager.ValidateImages(this, newImages, global::System.Threading.CancellationToken.None);

            return newImages;
        }

        protected override bool CheckImageCondition(IDAMImageModel imageModel)
        {
            return imageModel.IsOpened;
        }

        private string GetName()
        {
            return _smartFilterNameConverter?.GetName(this);
        }

        private OpenedImagesFilter CreateImagesFilter(CatalogNodeModel model)
        {
            return new OpenedImagesFilter(SettingsProvider.DAMSettings, model.ExtendedId);
        }
    }
}
