using System.Collections.Generic;
using System.Linq;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Operations.SmartFilters
{
    /// <summary>
    /// Tests the images against the smart filter's select query and hands the node one entry per
    /// image, so it adds the matching images and removes the others.
    /// </summary>
    internal class UpdateIsImagesInQueryOperation : DBOperation<bool>
    {
        internal IReadOnlyCollection<IDAMImageModel> Images { get; }

        internal SmartFilterNodeModel SmartFilterModel { get; }

        public UpdateIsImagesInQueryOperation(IReadOnlyCollection<IDAMImageModel> images, SmartFilterNodeModel smartFilterModel)
        {
            Images = images;
            SmartFilterModel = smartFilterModel;
        }

        public override bool Execute(DBContext operationManager)
        {
            var imagesInQuery = operationManager.GetImagesInQuery(SmartFilterModel.SelectQuery, Images.Select(x => x.DBImage).ToList());
            var idsInQuery = new HashSet<long>(imagesInQuery.Select(x => x.Id));
            var queryImages = Images.Select(x => new QueryImageDataModel(x, idsInQuery.Contains(x.Id))).ToList();
            SmartFilterModel.UpdateQueryImagesAsync(queryImages);
            return true;
        }
    }
}
