/*
 * Applies one typed attribute value to a list of user attribute wrappers in a single DBContext
 * call. T is the value's type and only flows through to SetImageAttributes, and Execute returns
 * true unless that call throws.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.ImageAttributes
{
    internal class SetImagesAttributesOperation<T> : DBOperation<bool>
    {
        internal List<IDBUserImgAttribWrapper> ImagesAttributes { get; }

        internal IAttributeValue<T> Attribute { get; }

        public SetImagesAttributesOperation(List<IDBUserImgAttribWrapper> imagesAttributes, IAttributeValue<T> attribute)
        {
            ImagesAttributes = imagesAttributes;
            Attribute = attribute;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetImageAttributes(ImagesAttributes, Attribute);
            return true;
        }
    }
}
