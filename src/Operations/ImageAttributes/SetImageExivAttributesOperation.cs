/*
 * Passes one image and its Exiv attribute wrapper to the DBContext's SetImageExivAttributes, apart
 * from the user-attribute path taken by SetImageAttributesOperation.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.ImageAttributes
{
    internal class SetImageExivAttributesOperation : DBOperation<bool>
    {
        internal IDBImageWrapper DbImage { get; }

        internal DBExivImgAttribWrapper ExivAttributes { get; }

        public SetImageExivAttributesOperation(IDBImageWrapper dbImage, DBExivImgAttribWrapper exivAttributes)
        {
            DbImage = dbImage;
            ExivAttributes = exivAttributes;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetImageExivAttributes(DbImage, ExivAttributes);
            // True is returned unconditionally after the call, and failures propagate as
            // exceptions.
            return true;
        }
    }
}
