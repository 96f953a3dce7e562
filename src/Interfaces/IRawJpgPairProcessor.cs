/*
 * Pairs and unpairs RAW and JPG image models, and looks up the image bound to a model for a wanted
 * RawJpgType.
 */
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Interfaces
{
    public interface IRawJpgPairProcessor
    {
        void Clear();
        void TryPair(IDAMImageModel model);
        void TryUnpair(IDAMImageModel model);
        void Forget(IDAMImageModel model);
        bool TryGetBoundImage(IDAMImageModel model, RawJpgType needRawJpgType, out IDAMImageModel boundImage);
    }
}
