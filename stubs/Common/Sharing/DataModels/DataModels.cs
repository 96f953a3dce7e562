// Stand-in for Common.Sharing.DataModels (outside sharing module): plain stand-in, data holders src/ creates or passes on.
using System;

namespace Common.Sharing.DataModels
{
    public class UploadResultDataModel
    {
    }

    public class ImageExifDataModel
    {
        public ImageExifDataModel(float shutterSpeed, float focalLength, float aperture, float iso, DateTime dateTime,
            string cameraModel, string lensPrettyName)
        {
        }
    }
}
