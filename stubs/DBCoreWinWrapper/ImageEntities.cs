// Stand-in for the image, attribute and import entities of DBCoreWinWrapper (outside native database wrapper): working replacement, records of DBReactorWrapper's image tables.
using System.IO;
using Newtonsoft.Json;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// One image row; ImportDate is in Unix seconds. The attributes are filled when the image is
    /// read.
    /// </summary>
    public interface IDBImageWrapper
    {
        long Id { get; set; }

        string Guid { get; set; }

        long PathId { get; set; }

        string FileName { get; set; }

        long FileSize { get; set; }

        int Width { get; set; }

        int Height { get; set; }

        long CreationDate { get; set; }

        long ModificationDate { get; set; }

        long ImportDate { get; set; }

        int ImportIndex { get; set; }

        DBExivImgAttribWrapper ExivAttributes { get; set; }

        IDBUserImgAttribWrapper UserAttributes { get; set; }
    }

    public class DBImageWrapper : IDBImageWrapper
    {
        public long Id { get; set; }

        public string Guid { get; set; }

        public long PathId { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public long CreationDate { get; set; }

        public long ModificationDate { get; set; }

        public long ImportDate { get; set; }

        public int ImportIndex { get; set; }

        [JsonIgnore]
        public DBExivImgAttribWrapper ExivAttributes { get; set; }

        [JsonIgnore]
        public IDBUserImgAttribWrapper UserAttributes { get; set; }
    }

    /// <summary>
    /// The user's marks on one image. Marker: 0 none, 1 picked, 2 rejected. Dates are Unix seconds.
    /// </summary>
    public interface IDBUserImgAttribWrapper
    {
        long ImageId { get; set; }

        int Rating { get; set; }

        int Color { get; set; }

        int Marker { get; set; }

        bool Trash { get; set; }

        bool IsLost { get; set; }

        bool Opened { get; set; }

        long EditDate { get; set; }

        long TrashedDate { get; set; }

        string OriginalPath { get; set; }
    }

    public class DBUserImgAttribWrapper : IDBUserImgAttribWrapper
    {
        public long ImageId { get; set; }

        public int Rating { get; set; }

        public int Color { get; set; }

        public int Marker { get; set; }

        public bool Trash { get; set; }

        public bool IsLost { get; set; }

        public bool Opened { get; set; }

        public long EditDate { get; set; }

        public long TrashedDate { get; set; }

        public string OriginalPath { get; set; }
    }

    /// <summary>
    /// EXIF values of one image; DateTime is the capture time in Unix seconds.
    /// </summary>
    public class DBExivImgAttribWrapper
    {
        public long DateTime { get; set; }

        public string CameraName { get; set; }

        public string CameraModel { get; set; }

        public string LensMaker { get; set; }

        public string LensPrettyName { get; set; }

        public float Aperture { get; set; }

        public float EV { get; set; }

        public float FocusDistance { get; set; }

        public float IsoSpeed { get; set; }

        public float ShutterSpeed { get; set; }

        public float FocalLength { get; set; }

        public float FocalLength35 { get; set; }

        public float MaxFocalLengh { get; set; }

        public float MinFocalLength { get; set; }

        public int MeteringMode { get; set; }

        public int WhiteBalance { get; set; }

        public int LightSource { get; set; }

        public bool IsFullFilled { get; set; }

        public int ExivVersion { get; set; }
    }

    /// <summary>
    /// A user attribute to set on many images: Name is the IDBUserImgAttribWrapper property.
    /// </summary>
    public interface IAttributeValue<T>
    {
        string Name { get; }

        T Value { get; }
    }

    /// <summary>
    /// What AddImage stores for a new image; PathModel is the path row it goes into.
    /// </summary>
    public class AddNewImageArgs
    {
        public string FileName { get; set; }

        public long FileSize { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public long CreationDate { get; set; }

        public long ModificationDate { get; set; }

        public int ImportIndex { get; set; }

        public long UnixImportDate { get; set; }

        public DBExivImgAttribWrapper ExivAttributes { get; set; }

        public DBPathWrapper PathModel { get; set; }
    }

    /// <summary>
    /// An image file with its EXIF values and size, before it is added.
    /// </summary>
    public class ImageMetadata
    {
        public DBExivImgAttribWrapper Attributes { get; }

        public FileInfo FileInfo { get; }

        public int Width { get; }

        public int Height { get; }

        public ImageMetadata(DBExivImgAttribWrapper attributes, FileInfo fileInfo, int width, int height)
        {
            Attributes = attributes;
            FileInfo = fileInfo;
            Width = width;
            Height = height;
        }
    }

    public class SetImageExivDTO
    {
        public IDBImageWrapper Image { get; }

        public DBExivImgAttribWrapper ExivAttributes { get; }

        public SetImageExivDTO(IDBImageWrapper image, DBExivImgAttribWrapper exivAttributes)
        {
            Image = image;
            ExivAttributes = exivAttributes;
        }
    }

    /// <summary>
    /// The latest import: its index and its date (Unix seconds).
    /// </summary>
    public class DBImportInformationWrapper
    {
        public int ImportIndex { get; }

        public long ImportDate { get; }

        public DBImportInformationWrapper(int importIndex, long importDate)
        {
            ImportIndex = importIndex;
            ImportDate = importDate;
        }
    }
}
