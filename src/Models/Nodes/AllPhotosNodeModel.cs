/*
 * A smart-filter node that keeps a year → month → day calendar tree beneath itself for the images
 * its query returns. When the query result changes, UpdateQueryImages adds or removes each image.
 * Every added image is routed through AddImage into AddImageToCalendar, which walks the tree by
 * the image's capture time and creates any missing year, month or day node on the way. Each new
 * calendar node is subscribed to AllImagesRemoved so that it removes itself once empty. Month
 * lookups search the year nodes from the highest Id down.
 */
using Sydalin.DAM.Core.Caching;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Filtering;
using DBCoreWinWrapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class AllPhotosNodeModel : SmartFilterNodeModel
    {
        protected override bool ShowChildImages => true;

        public AllPhotosNodeModel(
            CatalogNodeModel parent,
            INodeManager nodeManager,
            DBSmartFilterWrapper dbSmartFilterWrapper,
            DBImageSelectWrapper selectQuery)
            : base(DefaultSmartFiltersEnum.AllPhotos, parent, nodeManager, dbSmartFilterWrapper, selectQuery)
        {
        }

        /// <summary>
        /// Both removal overrides are empty, so asking this node to leave the shortcuts or the tree
        /// has no effect on it.
        /// </summary>
        public override void RemoveFromShortcuts()
        {
        }

        public override void Remove()
        {
        }

        /// <summary>
        /// Searches every year child for a month node whose Id equals monthNumber, ordered from the
        /// highest year Id to the lowest; years without that month are skipped, so the list may be
        /// empty.
        /// </summary>
        public List<CatalogNodeModel> GetMonthNodeModels(int monthNumber)
        {
            return GetMonthNodeModels(monthNumber, Children);
        }

        public CatalogNodeModel GetMonthNodeModel(DateTime dateTime)
        {
            // Narrows the search to year nodes whose Id equals the year; if no year or month node
            // matches, FirstOrDefault gives null.
            var yearNodeModels = Children.Where(x => x.Id == dateTime.Year);
            return GetMonthNodeModels(dateTime.Month, yearNodeModels).FirstOrDefault();
        }

        /// <summary>
        /// This lookup has side effects: any missing year, month or day node along the capture-time
        /// path is created, added and announced through InvokeChildrenAdded before the day node is
        /// returned.
        /// </summary>
        public CatalogNodeModel GetDayNodeForImage(IDAMImageModel imageModel)
        {
            var imageDateTime = imageModel.CaptureTime;
            var yearNodeModel = GetChild(imageDateTime, CalendarNodeModelType.Year, this);
            var monthNodeModel = GetChild(imageDateTime, CalendarNodeModelType.Month, yearNodeModel);
            var dayNodeModel = GetChild(imageDateTime, CalendarNodeModelType.Day, monthNodeModel);
            return dayNodeModel;
        }

        /// <summary>
        /// Adds and removes are applied one by one with the count refresh held back, and only
        /// images whose add or remove succeeded go into the out lists.
        /// </summary>
        protected override void UpdateQueryImages(
            IEnumerable<QueryImageDataModel> queryImageDataModels,
            out List<IDAMImageModel> addedImages,
            out List<IDAMImageModel> removedImages)
        {
            addedImages = new List<IDAMImageModel>();
            removedImages = new List<IDAMImageModel>();

            foreach (var queryImageDataModel in queryImageDataModels)
            {
                var image = queryImageDataModel.Image;

                if (queryImageDataModel.IsInQuery)
                {
                    if (TryAddImage(image, false))
                    {
                        addedImages.Add(image);
                    }
                }
                else
                {
                    // fromAllChildNodes is true so the image also leaves the calendar nodes it was
                    // filed under.
                    if (TryRemoveImage(image, fromAllChildNodes: true, updateImagesCount: false))
                    {
                        removedImages.Add(image);
                    }
                }
            }

            // A single count refresh after the batch replaces the per-image refresh that was
            // suppressed above.
            UpdateImagesCount();
        }

        /// <summary>
        /// Every image added to this node is filed into the calendar tree instead of being stored
        /// here.
        /// </summary>
        protected override void AddImage(IDAMImageModel imageModel)
        {
            AddImageToCalendar(imageModel);
        }

        protected override void OnImagesRemoved(ImagesRemovedArgs imagesRemovedArgs)
        {
            RaiseImagesRemoved(imagesRemovedArgs.ImageModels, true);
        }

        private void AddImageToCalendar(IDAMImageModel imageModel)
        {
            var dayNodeModel = GetDayNodeForImage(imageModel);
            // The image is attached only to the day node; the year and month nodes hold it only
            // through that day.
            dayNodeModel.AddChildImageModels(imageModel);
        }

        private List<CatalogNodeModel> GetMonthNodeModels(int monthNumber, IEnumerable<CatalogNodeModel> yearNodeModels)
        {
            var monthNodeModels = new List<CatalogNodeModel>();

            // Descending Id order puts the latest year first in the result.
            foreach (var yearNodeModel in yearNodeModels.OrderByDescending(x => x.Id))
            {
                var monthNodeModel = yearNodeModel.Children.FirstOrDefault(x => x.Id == monthNumber);

                if (monthNodeModel != null)
                {
                    monthNodeModels.Add(monthNodeModel);
                }
            }

            return monthNodeModels;
        }

        /// <summary>
        /// Find-or-create for one calendar level. The order after creation is to attach to the
        /// parent, raise ChildrenAdded for it, then subscribe to AllImagesRemoved, so only nodes
        /// created here get the self-removal handler.
        /// </summary>
        private CatalogNodeModel GetChild(DateTime date, CalendarNodeModelType modelType, CatalogNodeModel parent)
        {
            var child = FindChild(date, parent, modelType);

            if (child == null)
            {
                switch (modelType)
                {
                    case CalendarNodeModelType.Day:
                        child = CreateCalendarDayNodeModel(date, parent);
                        break;

                    case CalendarNodeModelType.Month:
                        child = CreateCalendarMonthNodeModel(date, parent);
                        break;

                    case CalendarNodeModelType.Year:
                        child = CreateCalendarYearNodeModel(date, parent);
                        break;
                }

                parent.AddChild(child);
                parent.InvokeChildrenAdded(new List<CatalogNodeModel> { child });
                child.AllImagesRemoved += OnChildAllImagesRemoved;
            }

            return child;
        }

        private CatalogNodeModel CreateCalendarDayNodeModel(DateTime date, CatalogNodeModel parent)
        {
            CalendarNodeModel nodeModel;
            // The culture flag is read at each creation, so nodes created at different times
            // follow whichever flag value held then.
            if (Common.Infrastructure.Logics.ApplicationHelper.IsChinese)
            {
                nodeModel = new CalendarDayNodeModelChinese(date, parent, NodeManager);
            }
            else
            {
                nodeModel = new CalendarDayNodeModel(date, parent, NodeManager);
            }
          
            return nodeModel;
        }

        private CatalogNodeModel CreateCalendarMonthNodeModel(DateTime date, CatalogNodeModel parent)
        {
            CalendarNodeModel nodeModel;
            if (Common.Infrastructure.Logics.ApplicationHelper.IsChinese)
            {
                nodeModel = new CalendarMonthNodeModelChinese(date, parent, NodeManager);
            }
            else
            {
                nodeModel = new CalendarMonthNodeModel(date, parent, NodeManager);
            }
                
            return nodeModel;
        }

        private CatalogNodeModel CreateCalendarYearNodeModel(DateTime date, CatalogNodeModel parent)
        {
            
            CalendarNodeModel nodeModel;
            if (Common.Infrastructure.Logics.ApplicationHelper.IsChinese)
            {
                nodeModel = new CalendarYearNodeModelChinese(date, parent, NodeManager);
            }
            else
            {
                nodeModel = new CalendarYearNodeModel(date, parent, NodeManager);
            }
                
            return nodeModel;
        }

        /// <summary>
        /// Re-checks HasImages before removing. CalendarNodeModel.Remove then also removes the
        /// parent once the parent has no images, so an empty day can take its month and year with
        /// it.
        /// </summary>
        private void OnChildAllImagesRemoved(CatalogNodeModel model)
        {
            if (!model.HasImages())
            {
                model.Remove();
            }
        }

        /// <summary>
        /// Matches the Id against the day, month or year number for the level, because each
        /// calendar node is built with that number as its Id. An unknown modelType leaves the
        /// result null.
        /// </summary>
        private CatalogNodeModel FindChild(
            DateTime date,
            CatalogNodeModel parent,
            CalendarNodeModelType modelType)
        {
            CatalogNodeModel child = null;

            switch (modelType)
            {
                case CalendarNodeModelType.Day:
                    child = parent.Children.FirstOrDefault(x => x.Id == date.Day);
                    break;

                case CalendarNodeModelType.Year:
                    child = parent.Children.FirstOrDefault(x => x.Id == date.Year);
                    break;

                case CalendarNodeModelType.Month:
                    child = parent.Children.FirstOrDefault(x => x.Id == date.Month);
                    break;
            }

            return child;
        }
    }
}
