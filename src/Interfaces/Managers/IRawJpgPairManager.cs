/*
 * Holds the RAW/JPG pair display option and expands a set of multi-selected image models into
 * lists that also carry either their hidden pairs or all of their pairs.
 */
using System.Collections.Generic;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Interfaces.Managers
{
    public interface IRawJpgPairManager
    {
        RawJpgPairDisplayOptions RawJpgPairDisplayOption { get; set; }

        List<IDAMImageModel> GetMultiSelectedWithHiddenPairs(IEnumerable<IDAMImageModel> multiSelectedModels);
        List<IDAMImageModel> GetMultiSelectedWithAllPairs(IEnumerable<IDAMImageModel> multiSelectedModels);
    }
}
