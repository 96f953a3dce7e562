/*
 * A month calendar node kept as its own type for the Chinese branch; it uses the same format
 * string, so its name differs only through the culture.
 */
using Sydalin.DAM.Core.Enums;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using System;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class CalendarMonthNodeModelChinese : CalendarMonthNodeModel
    {
        /// <summary>
        /// Same format as the base; the month text depends only on the culture captured in
        /// CalendarNodeModel.
        /// </summary>
        protected override string NameStringFormat => "MMMM";
        public CalendarMonthNodeModelChinese(
            DateTime dateTime,
            CatalogNodeModel parent,
            INodeManager nodeManager,
            Func<CatalogNodeModel, CatalogNodeImagesFilter> imagesFilter = null)
            : base(dateTime, parent, nodeManager, imagesFilter)
        {
        }
    }
}
