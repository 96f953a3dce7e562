/*
 * Writes one image's user attribute wrapper through the DBContext's SetImageUserAttributes, which
 * is separate from the list-based SetImageAttributes that the generic operation uses.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.ImageAttributes
{
    internal class SetImageAttributesOperation : DBOperation<bool>
    {
        internal IDBImageWrapper DbImage { get; }

        internal IDBUserImgAttribWrapper ImageAttributes { get; }

        public SetImageAttributesOperation(IDBImageWrapper dbImage, IDBUserImgAttribWrapper imageAttributes)
        {
            DbImage = dbImage;
            ImageAttributes = imageAttributes;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetImageUserAttributes(DbImage, ImageAttributes);
            // This is a constant true, so an error can reach the caller only as an exception.
            return true;
        }
    }
}
