/*
 * Returns the state that the DBContext reports as current for one image, using the image wrapper
 * captured at construction.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.States
{
    internal class GetCurrentImageStateOperation : DBOperation<IDBImageStateWrapper>
    {
        internal IDBImageWrapper DbImage { get; }

        public GetCurrentImageStateOperation(IDBImageWrapper dbImage)
        {
            DbImage = dbImage;
        }

        public override IDBImageStateWrapper Execute(DBContext operationManager)
        {
            return operationManager.GetCurrentImageState(DbImage);
        }
    }
}
