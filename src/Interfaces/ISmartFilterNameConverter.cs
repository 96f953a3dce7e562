/*
 * Produces the name string for a smart filter node model.
 */
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Interfaces
{
    public interface ISmartFilterNameConverter
    {
        string GetName(SmartFilterNodeModel smartFilterModel);
    }
}
