/*
 * A calendar node for one year, whose Id is the year number; it ends the chain of full names that
 * day and month nodes build through their parents.
 */
using Sydalin.DAM.Core.Enums;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using System;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class CalendarYearNodeModel : CalendarNodeModel
    {
        protected override string NameStringFormat => "yyyy";

        public CalendarYearNodeModel(
            DateTime dateTime,
            CatalogNodeModel parent,
            INodeManager nodeManager,
            Func<CatalogNodeModel, CatalogNodeImagesFilter> imagesFilter = null)
            : base(dateTime.Year, dateTime, parent, nodeManager, imagesFilter)
        {
        }

        public override string GetFullName()
        {
            // Uses only the number, without any parent, which ends the recursive GetFullName
            // chain.
            return Id.ToString();
        }
    }
}
