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
            ShutterSpeed = shutterSpeed;
            FocalLength = focalLength;
            Aperture = aperture;
            Iso = iso;
            DateTime = dateTime;
            CameraModel = cameraModel;
            LensPrettyName = lensPrettyName;
        }

        public float ShutterSpeed { get; }

        public float FocalLength { get; }

        public float Aperture { get; }

        public float Iso { get; }

        public DateTime DateTime { get; }

        public string CameraModel { get; }

        public string LensPrettyName { get; }
    }
}
