/*
 * Holds every field of a new state until Execute runs. Execute then creates the state, and binding
 * uses the state object that creation returns, so resources are always bound after the record
 * exists.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.States
{
    /// <summary>
    /// Creates a state record and, when Resources is given, binds those resource files to it.
    /// </summary>
    internal class CreateImageStateOperation : DBOperation<IDBImageStateWrapper>
    {
        internal string Guid { get; }

        internal string Name { get; }

        internal string Data { get; }

        internal string Hash { get; }

        internal bool IsOriginal { get; }

        internal string CropInfo { get; }

        /// <summary>
        /// Passed through unchanged as a long; DAMHistoryService, for example, creates its original
        /// states with 1L.
        /// </summary>
        internal long ImageOrientation { get; }

        internal IEnumerable<OSPath> Resources { get; }

        public CreateImageStateOperation(string guid, string name, string data, string hash, bool isOriginal, string cropInfo,
            long imageOrientation, IEnumerable<OSPath> resources)
        {
            Guid = guid;
            Name = name;
            Data = data;
            Hash = hash;
            IsOriginal = isOriginal;
            CropInfo = cropInfo;
            ImageOrientation = imageOrientation;
            Resources = resources;
        }

        public override IDBImageStateWrapper Execute(DBContext operationManager)
        {
            var state = operationManager.CreateImageState(Guid, Name, Data, Hash, IsOriginal, CropInfo, ImageOrientation);
            // A null Resources skips binding altogether, while an empty sequence is still passed
            // to BindStateWithResources.
            if (Resources != null)
            {
                operationManager.BindStateWithResources(state, Resources);
            }

            // The new state is returned whether or not any resources were bound to it.
            return state;
        }
    }
}
