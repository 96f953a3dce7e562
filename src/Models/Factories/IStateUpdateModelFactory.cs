/*
 * Creates a state update model for an image model from state update args.
 */
using Sydalin.DAM.Core.DataModels;

namespace Sydalin.DAM.Core.Models.Factories
{
    public interface IStateUpdateModelFactory
    {
        IStateUpdateModel CreateStateUpdateModel(IDAMImageModel model, StateUpdateArgs args);
    }
}
