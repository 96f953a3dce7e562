// Stand-in for Sydalin.Core.Interfaces.Tutorial (outside editor host): plain stand-in, src/ only passes the hint executor on.
namespace Sydalin.Core.Interfaces.Tutorial
{
    public interface IHintExecutor
    {
    }

    public class HintExecutor : IHintExecutor
    {
    }
}
