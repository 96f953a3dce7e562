/*
 * Copies a database user-attribute wrapper's color, rating, marker and trash values into read-only
 * properties, so later changes to the wrapper are not seen here.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.DataModels
{
    public class DAMUserImageAttributes
    {
        public int Color { get; }
        public int Rating { get; }
        public int Marker { get; }
        public bool Trash { get; }

        /// <summary>
        /// Each value is read once here; a null wrapper throws NullReferenceException.
        /// </summary>
        public DAMUserImageAttributes(IDBUserImgAttribWrapper dbUserImgAttribute)
        {
            Color = dbUserImgAttribute.Color;
            Marker = dbUserImgAttribute.Marker;
            Rating = dbUserImgAttribute.Rating;
            Trash = dbUserImgAttribute.Trash;
        }
    }
}
