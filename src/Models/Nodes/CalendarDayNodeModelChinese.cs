/*
 * A day calendar node that only swaps the display format; Id, full name and all other behaviour
 * come from CalendarDayNodeModel.
 */
using Sydalin.DAM.Core.Enums;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using System;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class CalendarDayNodeModelChinese : CalendarDayNodeModel
    {
        /// <summary>
        /// Month and day numbers with the month and day characters, then the weekday name;
        /// GetFullName is inherited and still starts with the day Id.
        /// </summary>
        protected override string NameStringFormat => "M月d日 dddd";
        public CalendarDayNodeModelChinese(
            DateTime dateTime,
            CatalogNodeModel parent,
            INodeManager nodeManager,
            Func<CatalogNodeModel, CatalogNodeImagesFilter> imagesFilter = null
          )
            : base(dateTime, parent, nodeManager, imagesFilter)
        {
        }
    }
}
