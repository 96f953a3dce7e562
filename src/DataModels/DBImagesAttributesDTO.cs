/*
 * Collects user-attribute snapshots keyed by image guid, turning each wrapper into a
 * DAMUserImageAttributes as it is added.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.DataModels
{
    public class DBImagesAttributesDTO
    {
        private Dictionary<string, DAMUserImageAttributes> _imagesAttributes;

        public DBImagesAttributesDTO()
        {
            _imagesAttributes = new Dictionary<string, DAMUserImageAttributes>();
        }

        public void AddUserAttribute(string imageGuid, IDBUserImgAttribWrapper dbUserImgAttrib)
        {
            // Dictionary.Add throws ArgumentException on a duplicate guid and
            // ArgumentNullException on a null guid.
            _imagesAttributes.Add(imageGuid, new DAMUserImageAttributes(dbUserImgAttrib));
        }

        public DAMUserImageAttributes GetUserAttribute(string guid)
        {
            // Throws KeyNotFoundException for a guid that was never added; no try-style lookup
            // exists.
            return _imagesAttributes[guid];
        }
    }
}
