// Stand-in for Sydalin.Core.Storages.SydalinStorage (outside editor host): plain stand-in, keeps the editor's current document.
using Common.Core.Interfaces;

namespace Sydalin.Core.Storages
{
    public class SydalinStorage
    {
        public ISydalinImageDocument CurrentImageDocument { get; set; }
    }
}
