/*
 * Lists the image states that the DBContext reports as dangling; it needs no input.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.States
{
    internal class GetDanglingImageStatesOperation : DBOperation<List<IDBImageStateWrapper>>
    {
        public override List<IDBImageStateWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetDanglingImageStates();
        }
    }
}
