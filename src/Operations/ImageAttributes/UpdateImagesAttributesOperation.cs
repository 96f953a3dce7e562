/*
 * Hands a list of user attribute wrappers to the DBContext's UpdateImagesUserAttributes. Unlike
 * SetImagesAttributesOperation it passes no separate attribute value, only the wrappers, and it
 * returns true when the call does not throw.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.ImageAttributes
{
    internal class UpdateImagesAttributesOperation : DBOperation<bool>
    {
        internal List<IDBUserImgAttribWrapper> ImagesAttributes { get; }

        public UpdateImagesAttributesOperation(List<IDBUserImgAttribWrapper> imagesAttributes)
        {
            ImagesAttributes = imagesAttributes;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.UpdateImagesUserAttributes(ImagesAttributes);
            return true;
        }
    }
}
