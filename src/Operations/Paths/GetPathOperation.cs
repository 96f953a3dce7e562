/*
 * Fetches one path wrapper by its numeric id, which is the kind of id that GetPathIdOperation
 * returns.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Paths
{
    internal class GetPathOperation : DBOperation<DBPathWrapper>
    {
        internal long Id { get; }

        public GetPathOperation(long id)
        {
            Id = id;
        }

        public override DBPathWrapper Execute(DBContext operationManager)
        {
            return operationManager.GetPath(Id);
        }
    }
}
