/*
 * Immutable value that pairs an image model with an IsInQuery flag; the default value has a null
 * image and false.
 */
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.DataModels
{
    public struct QueryImageDataModel
    {
        public IDAMImageModel Image { get; private set; }

        public bool IsInQuery { get; private set; }

        public QueryImageDataModel(IDAMImageModel image, bool isInQuery)
        {
            Image = image;
            IsInQuery = isInQuery;
        }
    }
}
