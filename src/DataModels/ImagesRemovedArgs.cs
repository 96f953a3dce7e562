/*
 * Event data for a removal: the removed models, plus a RaiseImagesRemoved flag for the receiver to
 * read. Both are stored as given.
 */
using System.Collections.Generic;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.DataModels
{
    public class ImagesRemovedArgs
    {
        public IReadOnlyCollection<IDAMImageModel> ImageModels { get; }

        public bool RaiseImagesRemoved { get; }

        public ImagesRemovedArgs(IReadOnlyCollection<IDAMImageModel> imageModels, bool raiseImagesRemoved)
        {
            ImageModels = imageModels;
            RaiseImagesRemoved = raiseImagesRemoved;
        }
    }
}
