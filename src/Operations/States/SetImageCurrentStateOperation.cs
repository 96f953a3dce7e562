/*
 * Makes one stored state the current state of one image through a single DBContext call.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.States
{
    internal class SetImageCurrentStateOperation : DBOperation<bool>
    {
        internal IDBImageWrapper DbImage { get; }

        internal IDBImageStateWrapper State { get; }

        public SetImageCurrentStateOperation(IDBImageWrapper dbImage, IDBImageStateWrapper state)
        {
            DbImage = dbImage;
            State = state;
        }

        /// <summary>
        /// Both held arguments are passed on as given. The true result only means
        /// SetImageCurrentState returned without throwing.
        /// </summary>
        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetImageCurrentState(DbImage, State);
            return true;
        }
    }
}
