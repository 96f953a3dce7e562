/*
 * Returns the DBContext's paths as plain strings rather than path wrappers.
 */
using System.Collections.Generic;

namespace Sydalin.DAM.Core.Operations.Paths
{
    internal class GetPathsOperation : DBOperation<List<string>>
    {
        public override List<string> Execute(DBContext operationManager)
        {
            return operationManager.GetPaths();
        }
    }
}
