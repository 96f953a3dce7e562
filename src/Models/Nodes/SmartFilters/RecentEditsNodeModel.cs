/*
 * Smart-filter node for images that were edited and whose last edit timestamp lies within thirty
 * days of the current time, both measured in Unix seconds.
 */
using System;
using Common.Core.Helpers;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Interfaces;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Models.Nodes.SmartFilters
{
    internal class RecentEditsNodeModel : SmartFilterNodeModel
    {
        /// <summary>
        /// 30 days in seconds: 30 × 86,400 = 2,592,000.
        /// </summary>
        private readonly double _lastEditDelta;

        public RecentEditsNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager,
            DBSmartFilterWrapper dbSmartFilterWrapper, DBImageSelectWrapper selectQuery) 
            : base(type, parent, nodeManager, dbSmartFilterWrapper, selectQuery)
        {
            _lastEditDelta = TimeSpan.FromDays(30).TotalSeconds;
        }
        
        protected override bool CanAddImage(IDAMImageModel imageModel)
        {
            var wasEdited = imageModel.GetImageWasEdited();
            // The base rules and the edit flag must both hold before the edit age is compared.
            return base.CanAddImage(imageModel) && wasEdited && ImageWasEditedWithin30Days(imageModel);
        }
        
        public override bool CanBeHidden => true;
        public override NodeTypeEnum NodeType => NodeTypeEnum.RecentEdits;

        private bool ImageWasEditedWithin30Days(IDAMImageModel imageModel)
        {
            var timeStamp = DateTimeHelper.GetUnixTimeSeconds(DateTime.Now);
            var editTimeStamp = imageModel.LastEditTimestamp;

            // Strict comparison: an edit 10 days old gives a difference of 864,000 and is
            // included, while one exactly 2,592,000 seconds old is not.
            return (timeStamp - editTimeStamp) < _lastEditDelta;
        }
    }
}
