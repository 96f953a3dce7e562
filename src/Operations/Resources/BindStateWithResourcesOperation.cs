/*
 * Binds an image state to resources named by a sequence of OSPaths and returns the DBContext's
 * bool.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Resources
{
    internal class BindStateWithResourcesOperation : DBOperation<bool>
    {
        internal IDBImageStateWrapper State { get; }

        /// <summary>
        /// The caller's IEnumerable is kept without a copy, so nothing is enumerated at
        /// construction. Any evaluation happens inside the DBContext call.
        /// </summary>
        internal IEnumerable<OSPath> Paths { get; }

        public BindStateWithResourcesOperation(IDBImageStateWrapper state, IEnumerable<OSPath> paths)
        {
            State = state;
            Paths = paths;
        }

        public override bool Execute(DBContext operationManager)
        {
            return operationManager.BindStateWithResources(State, Paths);
        }
    }
}
