/*
 * Returns the path wrappers from the DBContext's GetAllPaths. GetPathsOperation gives plain
 * strings instead.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Paths
{
    internal class GetAllPathsOperation : DBOperation<List<DBPathWrapper>>
    {
        public override List<DBPathWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetAllPaths();
        }
    }
}
