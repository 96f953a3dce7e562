/*
 * Wraps creating a collection with the given name under a parent id as a database operation; the
 * result is whatever DBContext.CreateCollection returns.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Collections
{
    public class AddCollectionOperation : DBOperation<DBFilterWrapper>
    {
        public string Name { get; set; }

        public long ParentId { get; set; }

        public AddCollectionOperation(string name, long parentId)
        {
            Name = name;
            ParentId = parentId;
        }

        public override DBFilterWrapper Execute(DBContext operationManager)
        {
            return operationManager.CreateCollection(Name, ParentId);
        }
    }
}
