/*
 * A calendar node for one month, whose Id is the month number; its display name is the full month
 * name, and its full name adds the year node's full name.
 */
using Sydalin.DAM.Core.Enums;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using System;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class CalendarMonthNodeModel : CalendarNodeModel
    {
        protected override string NameStringFormat => "MMMM";

        public CalendarMonthNodeModel(
            DateTime dateTime,
            CatalogNodeModel parent,
            INodeManager nodeManager,
            Func<CatalogNodeModel, CatalogNodeImagesFilter> imagesFilter = null)
            : base(dateTime.Month, dateTime, parent, nodeManager, imagesFilter)
        {
        }

        public override string GetFullName()
        {
            // The Id is cast back to a month number for the lookup; for Id 3 the result is that
            // culture's abbreviated third month name, a space, then the year node's full name.
            return _dateTimeFormatInfo.GetAbbreviatedMonthName((int)Id) + " " + Parent.GetFullName();
        }
    }
}
