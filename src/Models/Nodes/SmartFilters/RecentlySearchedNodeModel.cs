/*
 * Smart-filter node for the latest search, whose title is built from the stored query text through
 * a format string. Its range-add override reports that no images were taken, and its new-images
 * hook does nothing, so the base range-add path adds nothing here. Clear empties the node's
 * images.
 */
using System;
using System.Collections.Generic;
using Common.Core.Helpers;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Models.Nodes.SmartFilters
{
    public class RecentlySearchedNodeModel : SmartFilterNodeModel
    {
        private string _query;

        internal RecentlySearchedNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager,
                                           DBSmartFilterWrapper dbSmartFilterWrapper,
                                           DBImageSelectWrapper selectQuery)
            : base(type, parent, nodeManager, dbSmartFilterWrapper, selectQuery)
        {
        }

        public override NodeTypeEnum NodeType => NodeTypeEnum.RecentSearches;

        /// <summary>
        /// Recomputed on every read, so SetQueryText only needs to raise the title change after
        /// storing the query.
        /// </summary>
        public override string Title => GetTitle();

        public void Clear() =>
            ClearImages();

        public void SetQueryText(string query)
        {
            _query = query;
            RaiseTitleChanged();
        } 

        protected override IReadOnlyCollection<IDAMImageModel> TryAddImagesRange(IEnumerable<IDAMImageModel> images) =>
            Array.AsReadOnly(Array.Empty<IDAMImageModel>());

        protected override void OnNewImagesAdded(IReadOnlyCollection<IDAMImageModel> imageModels) { }

        private string GetTitle() =>
            string.Format(SearchStrings.AllFilesWithNameText, _query);
    }
}
