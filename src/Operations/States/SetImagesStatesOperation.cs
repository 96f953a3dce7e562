/*
 * Gathers each model's database image together with its state list into one dictionary, then
 * writes all of them with a single SetImagesStates call.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Operations.States
{
    /// <summary>
    /// Writes each image's state list, as the model holds it, in one database call.
    /// </summary>
    internal class SetImagesStatesOperation : DBOperation<bool>
    {
        internal List<IDAMImageModel> Images { get; }

        public SetImagesStatesOperation(List<IDAMImageModel> images)
        {
            Images = images;
        }

        public override bool Execute(DBContext operationManager)
        {
            // Entries are keyed by the image wrapper, so Add throws ArgumentException if two
            // models return an equal DBImage key.
            var imagesStates = new Dictionary<IDBImageWrapper, IEnumerable<IDBImageStateWrapper>>();
            foreach (var image in Images)
            {
#pragma warning disable 618
                // A null States list is replaced with an empty list, so that image is still
                // written, with no states. Warning 618 is suppressed because States is a member
                // marked obsolete.
                imagesStates.Add(image.DBImage, image.States ?? new List<IDBImageStateWrapper>());
#pragma warning restore 618
            }

            operationManager.SetImagesStates(imagesStates);
            return true;
        }
    }
}
