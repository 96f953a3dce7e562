/*
 * Exposes one parameterless Print action for a printable model.
 */
namespace Sydalin.DAM.Core.Interfaces.Printing
{
    public interface IPrintModel
    {
        void Print();
    }
}
