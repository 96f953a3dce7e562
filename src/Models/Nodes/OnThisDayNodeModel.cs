/*
 * Builds a smart-filter node for images whose capture date passes OnThisDayHelper when checked
 * against the current date from settings. It groups those images into one calendar year child per
 * capture year. CanAddImage decides which images are admitted. AddImage sends each admitted image
 * to its year child and creates that child the first time it is needed. Each year child is dropped
 * when its images are all removed. The current date is read once and reused for every check. Year
 * children receive the same OnThisDayImagesFilter factory that this node uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using Sydalin.DAM.Core.Models.Filtering.ImagesFilters;
using Sydalin.DAM.Core.Settings;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class OnThisDayNodeModel : SmartFilterNodeModel
    {
        private CatalogNodeImagesFilter _imagesFilter;

        /// <summary>
        /// Read from settings on first use only, so every date check over this node's lifetime
        /// compares against the same value even if the setting changes later.
        /// </summary>
        private readonly Lazy<DateTime> _currentDateTime = new Lazy<DateTime>(() => SettingsProvider.DAMSettings.CurrentDate);

        public override bool CanBeHidden => true;

        protected override bool ShowChildImages => true;

        public override Common.Infrastructure.Enums.NodeTypeEnum NodeType => Common.Infrastructure.Enums.NodeTypeEnum.IntelligentSearch;

        public OnThisDayNodeModel(DefaultSmartFiltersEnum type, CatalogNodeModel parent, INodeManager nodeManager, DBSmartFilterWrapper dbSmartFilterWrapper, DBImageSelectWrapper selectQuery)
            : base(type, parent, nodeManager, dbSmartFilterWrapper, selectQuery)
        {
        }

        /// <summary>
        /// Created on first access and cached. Year children build their own filters through the
        /// same CreateImagesFilter method.
        /// </summary>
        public override CatalogNodeImagesFilter ImagesFilter => _imagesFilter ?? (_imagesFilter = CreateImagesFilter(this));

        protected override void AddImage(IDAMImageModel imageModel)
        {
            AddImageToCalendar(imageModel);
        }

        protected override bool CanAddImage(IDAMImageModel imageModel)
        {
            // An image qualifies only if the base rules pass, its path is reachable and its
            // capture date matches. The year child is then checked so the same image is not added
            // twice. A missing year child means the image is new.
            if (base.CanAddImage(imageModel) && imageModel.GetIsPathAccessible())
            {
                var captureTime = imageModel.CaptureTime;
                if (IsCorrectDateForOnThisDay(captureTime))
                {
                    var node = FindCalendarYearNode(captureTime);
                    return node == null || !node.ContainsImage(imageModel);
                }
            }
            return false;
        }

        private bool IsCorrectDateForOnThisDay(DateTime imageDate)
        {
            return OnThisDayHelper.IsCorrectDateForOnThisDay(_currentDateTime.Value, imageDate);
        }

        private void AddImageToCalendar(IDAMImageModel imageModel)
        {
            var captureTime = imageModel.CaptureTime;
            var modelVm = GetCalendarYearNode(captureTime);
            modelVm.AddChildImageModels(imageModel);
        }

        private CatalogNodeModel GetCalendarYearNode(DateTime date)
        {
            return FindCalendarYearNode(date) ?? CreateYearCalendarNode(date, CalendarNodeModelType.Year, this);
        }

        private CatalogNodeModel FindCalendarYearNode(DateTime date, CatalogNodeModel parent = null)
        {
            // Year children are matched by an Id equal to the capture year, so a capture year Y
            // finds the child whose Id is Y. With no parent given, this node's own children are
            // searched.
            return (parent ?? this).Children.FirstOrDefault(x => x.Id == date.Year);
        }

        private CatalogNodeModel CreateYearCalendarNode(DateTime date, CalendarNodeModelType modelType, CatalogNodeModel parent)
        {
            // ApplicationHelper.IsChinese selects the Chinese-locale variant. Both variants
            // receive CreateImagesFilter, so each builds a filter with its own ExtendedId.
            var modelVm =
                ApplicationHelper.IsChinese
                    ? new CalendarYearNodeModelChinese(date, parent, NodeManager, CreateImagesFilter)
                    : new CalendarYearNodeModel(date, parent, NodeManager, CreateImagesFilter);
            
            parent.AddChild(modelVm);

            parent.InvokeChildrenAdded(modelVm.ToSingleItemList());
            // Subscribing here lets OnChildAllImagesRemoved drop a year child once it has been
            // emptied.
            modelVm.AllImagesRemoved += OnChildAllImagesRemoved;
            return modelVm;
        }

        private OnThisDayImagesFilter CreateImagesFilter(CatalogNodeModel model)
        {
            return new OnThisDayImagesFilter(SettingsProvider.DAMSettings, model.ExtendedId);
        }

        private void OnChildAllImagesRemoved(CatalogNodeModel model)
        {
            // HasImages is checked again before removing, so a child that has images again by the
            // time the event is handled stays.
            if (!model.HasImages())
            {
                model.Remove();
            }
        }
    }
}
