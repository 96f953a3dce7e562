/*
 * Runs the DBContext's attribute fetch for one image wrapper. The result is a constant true, so a
 * failure shows only as an exception.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.ImageAttributes
{
    internal class FetchImageAttributesOperation : DBOperation<bool>
    {
        internal IDBImageWrapper DbImage { get; }

        public FetchImageAttributesOperation(IDBImageWrapper dbImage)
        {
            DbImage = dbImage;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.FetchImageAttributes(DbImage);
            return true;
        }
    }
}
