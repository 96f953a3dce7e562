/*
 * Returns one image's states from the DBContext, materialized into a new List.
 */
using System.Collections.Generic;
using System.Linq;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.States
{
    internal class GetImageStatesOperation : DBOperation<List<IDBImageStateWrapper>>
    {
        internal IDBImageWrapper DbImage { get; }

        public GetImageStatesOperation(IDBImageWrapper dbImage)
        {
            DbImage = dbImage;
        }

        public override List<IDBImageStateWrapper> Execute(DBContext operationManager)
        {
            // ToList produces a List whatever sequence type GetImageStates returns, which matches
            // this operation's result type.
            return operationManager.GetImageStates(DbImage).ToList();
        }
    }
}
