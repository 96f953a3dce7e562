/*
 * Holds one command that carries a nullable RawJpgPairDisplayOptions value, created on first read
 * and reused afterwards; null is a valid argument.
 */
using Common.Infrastructure.Mediators.Base;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Logics.Models
{
    public class RawJpgPairCommandManager
    {
        private ParametricCommandMediator<RawJpgPairDisplayOptions?> _setRawJpgPairDisplayOption;

        public ParametricCommandMediator<RawJpgPairDisplayOptions?> SetRawJpgPairDisplayOption
        {
            get => _setRawJpgPairDisplayOption ??=
                       new ParametricCommandMediator<RawJpgPairDisplayOptions?>();
            protected set => _setRawJpgPairDisplayOption = value;
        }
    }
}
