/*
 * Answers whether a received image state should be saved, for IStateManager.SetImageState.
 */
namespace Sydalin.DAM.Core.Interfaces.Managers
{
    public interface IStateSaver
    {
        bool IsNeedSaveReceivedState();
    }
}
