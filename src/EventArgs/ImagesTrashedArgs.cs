using System.Collections.Generic;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.EventArgs
{
    /// <summary>
    /// Images whose trash flag changed; each image's IsTrashed tells in which direction.
    /// </summary>
    public class ImagesTrashedArgs
    {
        public IReadOnlyCollection<IDAMImageModel> ImageModels { get; }

        public bool NeedToUpdateGallery { get; }

        public ImagesTrashedArgs(IReadOnlyCollection<IDAMImageModel> imageModels, bool needToUpdateGallery)
        {
            ImageModels = imageModels;
            NeedToUpdateGallery = needToUpdateGallery;
        }
    }
}
