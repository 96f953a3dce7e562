/*
 * Returns the list of resource wrappers from the DBContext's GetDanglingResources call, passing no
 * arguments.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Resources
{
    internal class GetDanglingResourcesOperation : DBOperation<List<DBResourceWrapper>>
    {
        public override List<DBResourceWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetDanglingResources();
        }
    }
}
