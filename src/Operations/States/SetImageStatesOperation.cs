/*
 * Writes the given list of states for one image through a single DBContext call, then returns
 * true.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.States
{
    internal class SetImageStatesOperation : DBOperation<bool>
    {
        internal IDBImageWrapper DbImage { get; }

        internal List<IDBImageStateWrapper> States { get; }

        public SetImageStatesOperation(IDBImageWrapper dbImage, List<IDBImageStateWrapper> states)
        {
            DbImage = dbImage;
            States = states;
        }

        public override bool Execute(DBContext operationManager)
        {
            // The held List reference is passed as is, so any changes made to that list after
            // construction are what gets written.
            operationManager.SetImageStates(DbImage, States);
            return true;
        }
    }
}
