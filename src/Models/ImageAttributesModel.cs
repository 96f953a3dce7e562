/*
 * Exposes camera exposure settings read from an optional Exiv attribute record, falling back to
 * zero, null or false for each value when no record is held. A white-balance icon type is derived
 * at construction and again after each metadata fill. The capture date is built lazily from the
 * stored seconds and the image path, then cached until UpdateImageDateTime is called.
 */
using Sydalin.DAM.Core.Enums;
using System;
using System.Runtime.CompilerServices;
using Common.Core.Helpers;
using Common.Infrastructure.Extensions;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Converters;
using MiplWrapper;

namespace Sydalin.DAM.Core.Models
{
    public class ImageAttributesModel
    {
        /// <summary>
        /// Supplies the file path that is passed along with the capture time when the date is
        /// built.
        /// </summary>
        private readonly ImagePathModel _pathModel;

        /// <summary>
        /// Cache for GetImageDateTime; null means the date has not been computed yet.
        /// </summary>
        private DateTime? _imageDateTime;

        public WhiteBalanceIconTypeEnum WhiteBalanceIconType { get; private set; }

        public int WhiteBalance => ExivAttributes?.WhiteBalance ?? 0;

        public int MeteringMode => ExivAttributes?.MeteringMode ?? 0;

        public string CameraModel => ExivAttributes?.CameraModel;

        public string LensPrettyName => ExivAttributes?.LensPrettyName;

        public float ISO => ExivAttributes?.IsoSpeed ?? 0;

        public float Aperture => ExivAttributes?.Aperture ?? 0;

        public float ExposureValue => ExivAttributes?.EV ?? 0;

        public float FocalLength => ExivAttributes?.FocalLength ?? 0;

        public float ShutterSpeed => ExivAttributes?.ShutterSpeed ?? 0;

        /// <summary>
        /// Seconds value handed to the Unix-seconds conversion; it is 0 when no attribute record is
        /// held.
        /// </summary>
        private long CaptureTime => ExivAttributes?.DateTime ?? 0L;

        public bool IsFullFilled => ExivAttributes?.IsFullFilled ?? false;

        public int ExivVersion => ExivAttributes?.ExivVersion ?? 0;

        public DBExivImgAttribWrapper ExivAttributes { get; private set; }

        internal ImageAttributesModel(DBExivImgAttribWrapper exivAttributes, ImagePathModel pathModel)
        {
            ExivAttributes = exivAttributes;
            _pathModel = pathModel;
            // Runs after the record is assigned because the icon type reads WhiteBalance from it;
            // with a null record WhiteBalance is 0, so the icon becomes Auto.
            SetWhiteBalanceIconType();
        }

        public DateTime GetImageDateTime()
        {
            // Computed only once, so later calls return the cached value even if FillMetadata has
            // changed the record since.
            if (!_imageDateTime.HasValue)
            {
                _imageDateTime = CreateImageDateTime();
            }

            return _imageDateTime.Value;
        }

        /// <summary>
        /// Recomputes the cached capture time, so metadata filled since the first read is used.
        /// </summary>
        public void UpdateImageDateTime()
        {
            _imageDateTime = CreateImageDateTime();
        }

        public string GetImageDateTime(string pattern)
        {
            // Formats the cached or newly computed value with a .NET DateTime format string, for
            // example "yyyy-MM-dd".
            return GetImageDateTime().ToString(pattern);
        }

        public void FillMetadata(ExifDataWrapper fullMetadata)
        { 
            // Merges into the existing record rather than replacing the reference, then recomputes
            // the icon type because WhiteBalance may have changed.
            ExivAttributesHelper.UpdateMetadata(ExivAttributes, fullMetadata);
            SetWhiteBalanceIconType();
        }

        public void FillMetadata(DBExivImgAttribWrapper newExivAttributes)
        {
            ExivAttributesHelper.UpdateMetadata(ExivAttributes, newExivAttributes);
            SetWhiteBalanceIconType();
        }

        /// <summary>
        /// Maps the raw white-balance code: 0 gives Auto, 1 gives Manual, and any other value, such
        /// as 2, gives Unknown.
        /// </summary>
        private void SetWhiteBalanceIconType()
        {
            switch (WhiteBalance)
            {
                case 0:
                    {
                        WhiteBalanceIconType = WhiteBalanceIconTypeEnum.Auto;
                        break;
                    }

                case 1:
                    {
                        WhiteBalanceIconType = WhiteBalanceIconTypeEnum.Manual;
                        break;
                    }

                default:
                    {
                        WhiteBalanceIconType = WhiteBalanceIconTypeEnum.Unknown;
                        break;
                    }
            }
        }

        private DateTime CreateImageDateTime()
        {
            return DateTimeHelper.GetDateTimeFromUnixSeconds(CaptureTime, _pathModel.PathToFile);
        }
    }
}
