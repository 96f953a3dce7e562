using System.Collections.Generic;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.EventArgs
{
    /// <summary>
    /// Images to add to, remove from or replace in the gallery, as UpdateMode says.
    /// </summary>
    public class ImagesUpdatedArgs
    {
        public IReadOnlyCollection<IDAMImageModel> ChildImages { get; }

        public ImagesUpdateModeEnum UpdateMode { get; }

        public ImagesUpdatedArgs(IReadOnlyCollection<IDAMImageModel> childImages, ImagesUpdateModeEnum updateMode)
        {
            ChildImages = childImages;
            UpdateMode = updateMode;
        }
    }
}
