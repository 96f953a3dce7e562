/*
 * Holds a JPG image together with its RAW counterpart. The JPG is the first key and the RAW the
 * second, so the pair can be found from either image.
 */
using System;
using Common.Infrastructure.Common.Collections.Interfaces;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.Models.Nodes
{
    internal class RawJpgPair: IDoubleKey<IDAMImageModel, IDAMImageModel>
    {
        public IDAMImageModel JpgModel { get; }
        public IDAMImageModel RawModel { get; }

        public (IDAMImageModel, IDAMImageModel) Key => (JpgModel, RawModel);

        public RawJpgPair(IDAMImageModel jpgModel, IDAMImageModel rawModel)
        {
            JpgModel = jpgModel ?? throw new ArgumentException(nameof(jpgModel));
            RawModel = rawModel ?? throw new ArgumentException(nameof(rawModel));
        }
    }
}
