/*
 * Provides the recently-added smart-filter node. It holds no images directly and groups them into
 * one RecentImportNodeModel child per import index. Only indices that ImportHelper reports as
 * visible against the current import are kept. Query updates and the initial load from the
 * database both go through CreateChildImportNodesAsync, which filters by visibility, groups by
 * index, and fills or creates children under a lock. When the import index is incremented, the
 * child with the lowest Id is dropped once it is no longer visible.
 */
using Common.Infrastructure.Logics;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class RecentAddedNodeModel : SmartFilterNodeModel
    {
        /// <summary>
        /// This lock object is used only by CreateChildImportNodesAsync.
        /// </summary>
        private readonly object _syncRoot = new object();

        public override bool CanBeHidden => true;

        protected override bool ShowChildImages => true;

        public RecentAddedNodeModel(CatalogNodeModel parent, INodeManager nodeManager, DBSmartFilterWrapper dbSmartFilterWrapper, DBImageSelectWrapper selectQuery) : base(DefaultSmartFiltersEnum.RecentAdded, parent, nodeManager, dbSmartFilterWrapper, selectQuery)
        {
            // The handler runs on the UI thread. The false argument is Prism's
            // keepSubscriberReferenceAlive, so the subscription holds this node only weakly.
            EventContainer.EventInstance.EventAggregator.GetEvent<DAMEvents.ImportIndexIncremented>().Subscribe(OnImportIndexIncremented, ThreadOption.UIThread, false);
        }

        /// <summary>
        /// Removals are applied first with count updates deferred. The added images are then spread
        /// over import children, waiting synchronously on the async call. The count is updated once
        /// at the end.
        /// </summary>
        protected override void UpdateQueryImages(IEnumerable<QueryImageDataModel> queryImageDataModels, out List<IDAMImageModel> addedImages, out List<IDAMImageModel> removedImages)
        {
            addedImages = new List<IDAMImageModel>();
            removedImages = new List<IDAMImageModel>();
            foreach (var dataModel in queryImageDataModels)
            {
                IDAMImageModel image = dataModel.Image;
                if (dataModel.IsInQuery)
                {
                    if (TryAddImage(image, false))
                    {
                        addedImages.Add(image);
                    }
                }
                else
                {
                    if (TryRemoveImage(image, fromAllChildNodes: true, updateImagesCount: false))
                    {
                        removedImages.Add(image);
                    }
                }
            }

            RemoveImagesFromNode(removedImages);
            CreateChildImportNodesAsync(addedImages).Wait();
            UpdateImagesCount();
        }

        public override Task SetImagesFromDBAsync(IEnumerable<IDAMImageModel> images)
        {
            return CreateChildImportNodesAsync(images);
        }

        /// <summary>
        /// Left empty because images reach this node only through its import children in
        /// CreateChildImportNodesAsync.
        /// </summary>
        protected override void AddImage(IDAMImageModel imageModel)
        { }

        private async Task CreateChildImportNodesAsync(IEnumerable<IDAMImageModel> images)
        {
            var newImportNodes = new List<RecentImportNodeModel>();

            var currentImportInfo = await NodeManager.GetCurrentImportInfoAsync().ConfigureAwait(false);

            // Images from imports that are no longer visible are skipped. GroupBy then gives one
            // group per remaining ImportIndex.
            var validImages = images.Where(x => ImportHelper.GetIndexIsVisible(x.ImportIndex, currentImportInfo.ImportIndex));
            var groupedByIndex = validImages.GroupBy(x => x.ImportIndex);

            // Updates running at once look up and fill the children one at a time, so an import
            // index gets one child.
            lock (_syncRoot)
            {
                foreach (var imagesByIndex in groupedByIndex)
                {
                    var importIndex = imagesByIndex.Key;
                    var childNode = GetChildByIndex(importIndex);
                    if (childNode == null)
                    {
                        childNode = new RecentImportNodeModel(importIndex, this, NodeManager);
                        newImportNodes.Add(childNode);
                        AddChild(childNode);
                    }

                    // Images the child accepted are then raised as added on this node as well.
                    var addedImages = childNode.AddChildImageModels(imagesByIndex, true).ToList();
                    RaiseImageAdded(addedImages, true, true);
                }
            }

            // ChildrenAdded is raised once, outside the lock, with only the children created in
            // this call. The list may be empty.
            InvokeChildrenAdded(newImportNodes);
        }

        private RecentImportNodeModel GetChildByIndex(int importIndex)
        {
            return Children.OfType<RecentImportNodeModel>().FirstOrDefault(x => x.Id == importIndex);
        }

        private void OnImportIndexIncremented(int currentIndex)
        {
            // Aggregate needs at least one element, which is why Any is checked first.
            if (Children.Any())
            {
                // Picks the child with the smallest Id. Only that child is checked, so one
                // increment removes at most one child.
                var importNode = Children.Aggregate((x, y) => x.Id < y.Id ? x : y);
                if (!ImportHelper.GetIndexIsVisible(importNode.Id, currentIndex))
                {
                    var addedImages = importNode.Images.ToList();
                    RemoveImagesFromNode(addedImages);
                    importNode.Remove();
                }
            }
        }
    }
}
