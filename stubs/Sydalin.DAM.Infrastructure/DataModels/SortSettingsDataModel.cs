// Stand-in for Sydalin.DAM.Infrastructure.DataModels (outside DAM framework): working replacement, the sort settings src/ saves in its XML state settings.
using System;
using System.ComponentModel;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Infrastructure.DataModels
{
    [Serializable]
    public class SortSettingsDataModel
    {
        public SortSettingsDataModel()
            : this(SortTypeEnum.ByDate, ListSortDirection.Ascending)
        {
        }

        public SortSettingsDataModel(ListSortDirection sortDirection)
            : this(SortTypeEnum.ByDate, sortDirection)
        {
        }

        public SortSettingsDataModel(SortTypeEnum sortType)
            : this(sortType, ListSortDirection.Ascending)
        {
        }

        public SortSettingsDataModel(SortTypeEnum sortType, ListSortDirection sortDirection)
        {
            SortType = sortType;
            SortDirection = sortDirection;
        }

        public SortTypeEnum SortType { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }
}
