/*
 * A year calendar node whose display name uses the Chinese year format; its full name is still the
 * plain year Id inherited from CalendarYearNodeModel.
 */
using Sydalin.DAM.Core.Enums;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using System;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class CalendarYearNodeModelChinese : CalendarYearNodeModel
    {
        /// <summary>
        /// The four-digit year followed by the year character; only Name changes, not GetFullName.
        /// </summary>
        protected override string NameStringFormat => "yyyy年";
        public CalendarYearNodeModelChinese(
            DateTime dateTime,
            CatalogNodeModel parent,
            INodeManager nodeManager,
            Func<CatalogNodeModel, CatalogNodeImagesFilter> imagesFilter = null)
            : base(dateTime, parent, nodeManager, imagesFilter)
        {
        }
    }
}
