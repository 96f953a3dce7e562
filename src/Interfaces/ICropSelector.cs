/*
 * Exposes one call, GoToCrop, to switch into cropping.
 */
namespace Sydalin.DAM.Core.Interfaces
{
    public interface ICropSelector
    {
        void GoToCrop();
    }
}
