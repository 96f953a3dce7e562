/*
 * Database operation that writes each image's current state. The image-to-state map is built in
 * the constructor, so it captures the states at that moment, and Execute passes it to the DB
 * context in one call.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Operations.States
{
    internal class SetImagesCurrentStateOperation : DBOperation<bool>
    {
        internal Dictionary<IDBImageWrapper, IEnumerable<IDBImageStateWrapper>> ImagesStates { get; }

        internal SetImagesCurrentStateOperation(IEnumerable<IDAMImageModel> images)
        {
            ImagesStates = new Dictionary<IDBImageWrapper, IEnumerable<IDBImageStateWrapper>>();
            foreach (var image in images)
            {
                var stateList = new List<IDBImageStateWrapper>();
                // An image without a current state still gets an entry, with an empty list.
                if (image.CurrentState != null)
                {
                    stateList.Add(image.CurrentState);
                }
                // Dictionary.Add throws if two images share the same DBImage key.
                ImagesStates.Add(image.DBImage, stateList);
            }
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetImagesStates(ImagesStates);

            return true;
        }
    }
}
