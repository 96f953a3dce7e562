/*
 * Finds the image model at an offset from the model with a given guid.
 */
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Interfaces
{
    public interface IRelativeImageModelProvider
    {
        IDAMImageModel GetImageModelRelativeTo(string modelGuid, int offset);
    }
}
