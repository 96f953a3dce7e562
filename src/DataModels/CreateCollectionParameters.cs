/*
 * Names the parent collection node and an optional list of images for a new collection. Only the
 * image list can be replaced after construction.
 */
using System.Collections.Generic;
using System.Linq;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.DataModels
{
    public class CreateCollectionParameters
    {
        public CollectionNodeModel Parent { get; private set; }

        public List<IDAMImageModel> Images { get; set; }

        public CreateCollectionParameters(CollectionNodeModel parent, IEnumerable<IDAMImageModel> images = null)
        {
            Parent = parent;
            // A null images argument leaves Images null rather than empty; otherwise the sequence
            // is copied into a new list.
            Images = images?.ToList();
        }
    }
}
