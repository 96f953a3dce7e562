/*
 * Updates metadata for a batch of videos held as image models.
 */
namespace Sydalin.DAM.Core.Interfaces.Managers
{
    using System.Collections.Generic;

    using Sydalin.DAM.Core.Models;

    public interface IVideoAttributesManager
    {
        void UpdateVideosMetadata(IEnumerable<IDAMImageModel> videos);
    }
}
