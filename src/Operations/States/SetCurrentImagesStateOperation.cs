using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Operations.States
{
    /// <summary>
    /// Reads the current states of the images on the worker and returns a task that applies them
    /// to the models. The states come from the database, so they are not saved back and add no
    /// undo step.
    /// </summary>
    internal class SetCurrentImagesStateOperation : DBOperation<Task<bool>>
    {
        internal List<IDAMImageModel> Images { get; }

        public SetCurrentImagesStateOperation(List<IDAMImageModel> images)
        {
            Images = images;
        }

        public override Task<bool> Execute(DBContext operationManager)
        {
            Dictionary<long, IDBImageStateWrapper> currentStates = operationManager.GetImagesCurrentStates(Images.Select(x => x.DBImage));
            return SetCurrentStatesAsync(currentStates);
        }

        private async Task<bool> SetCurrentStatesAsync(Dictionary<long, IDBImageStateWrapper> currentStates)
        {
            foreach (var image in Images)
            {
                if (currentStates.TryGetValue(image.Id, out var state))
                {
                    await image.SetCurrentStateAsync(new ImageStateArgs(state, false, false, false)).ConfigureAwait(false);
                }
            }

            return true;
        }
    }
}
