// Stand-in for Sydalin.Core.Logics.Modes (outside editor): working replacement, the editor's command managers: the command mediators of their bases.
using Common.Infrastructure.Mediators.Abstract;

namespace Sydalin.Core.Logics.Modes
{
    public class SydalinBatchCommandManager : BatchCommandManager
    {
    }

    public class SydalinContentCommandManager : ContentCommandManager
    {
    }

    public class SydalinHistoryCommandManager : HistoryCommandManager
    {
    }

    public class SydalinModesCommandManager : ModesCommandManager
    {
    }

    public class SydalinLayersCommandManager : LayersCommandManager
    {
    }

    public class SydalinPresetsCommandManager : PresetsCommandManager
    {
    }
}
