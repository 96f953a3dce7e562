/*
 * A calendar node for one day, whose Id is the day of the month and whose full name is the day
 * number followed by its month's full name.
 */
using Sydalin.DAM.Core.Enums;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using System;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class CalendarDayNodeModel : CalendarNodeModel
    {
        /// <summary>
        /// Day number, abbreviated month name and full weekday name, formatted with the culture
        /// captured in the base constructor.
        /// </summary>
        protected override string NameStringFormat => "d MMM, dddd";

        public CalendarDayNodeModel(
            DateTime dateTime,
            CatalogNodeModel parent,
            INodeManager nodeManager,
            Func<CatalogNodeModel, CatalogNodeImagesFilter> imagesFilter = null
          )
            : base(dateTime.Day, dateTime, parent, nodeManager, imagesFilter)
        {
        }

        public override string GetFullName()
        {
            // Recursive: for Id 14 under a month node the result is "14 " followed by that month's
            // GetFullName, which in turn appends the year.
            return $"{Id} {Parent.GetFullName()}";
        }
    }
}
