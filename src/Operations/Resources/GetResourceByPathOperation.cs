/*
 * Looks up one resource wrapper by a path. Unlike in the binding operations, the path here is a
 * plain string, not an OSPath.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Resources
{
    internal class GetResourceByPathOperation : DBOperation<DBResourceWrapper>
    {
        internal string Path { get; }

        public GetResourceByPathOperation(string path)
        {
            Path = path;
        }

        public override DBResourceWrapper Execute(DBContext operationManager)
        {
            return operationManager.GetResourceByPath(Path);
        }
    }
}
