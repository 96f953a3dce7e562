/*
 * Builds and refreshes the database EXIF record (DBExivImgAttribWrapper) from two metadata
 * readers: ERWrapper's ERMetadataWrapper and an IExifLoader's ExifDataWrapper. GetImageMetadataDTO
 * tries ERWrapper first and falls back to the loader only when ERWrapper returns null. It then
 * wraps the converted record, the file and the display width and height in an ImageMetadata. Both
 * conversion paths take the capture time from the metadata's date string, falling back to the file
 * creation time. The UpdateMetadata overloads copy camera, lens and exposure fields onto an
 * existing record in place and leave its DateTime untouched.
 */
using System;
using System.IO;
using Common.Core.Helpers;
using Common.Core.Interfaces;
using DBCoreWinWrapper;
using ExifReaderWrapper;
using MiplWrapper;

namespace Sydalin.DAM.Core.Converters
{
    public static class ExivAttributesHelper
    {
		/// <summary>
		/// Each UpdateMetadata overload and the ExifDataWrapper conversion write this to
		/// ExivVersion; the ER conversion writes it only when its metadata is full.
		/// </summary>
		public const int ExivWrapperVersion = 1;

	    /// <summary>
	    /// Always marks the new record as full, unlike the ER overload, which follows
	    /// metadata.IsFull. FNumber maps to Aperture and FocalLength35mm maps to FocalLength35.
	    /// </summary>
	    public static DBExivImgAttribWrapper ConvertMiplExifToDbExivAttributes(ExifDataWrapper metadata, FileInfo fileInfo)
	    {
		    var attributes = new DBExivImgAttribWrapper();
		    var captureTime = GetImageCaptureTime(metadata, fileInfo);
		    attributes.DateTime = captureTime;
			attributes.CameraName = metadata.CameraName;
			attributes.CameraModel = metadata.CameraModel;
			attributes.LensMaker = metadata.LensMaker;
			attributes.LensPrettyName = metadata.LensPrettyName;
			attributes.Aperture = metadata.FNumber;
			attributes.EV = metadata.EV;
			attributes.FocusDistance = metadata.FocusDistance;
			attributes.IsoSpeed = metadata.IsoSpeed;
			attributes.ShutterSpeed = metadata.ShutterSpeed;
			attributes.FocalLength = metadata.FocalLength;
			attributes.FocalLength35 = metadata.FocalLength35mm;
			attributes.MaxFocalLengh = metadata.MaxFocalLength;
			attributes.MinFocalLength = metadata.MinFocalLength;
			attributes.MeteringMode = metadata.MeteringMode;
			attributes.WhiteBalance = metadata.WhiteBalance;
			attributes.LightSource = metadata.LightSource;
			attributes.IsFullFilled = true;
			attributes.ExivVersion = ExivWrapperVersion;
			return attributes;
		}

	    /// <summary>
	    /// Refreshes a stored record from loader metadata without touching DateTime, so the stored
	    /// capture time survives. The record becomes full and takes the current version.
	    /// </summary>
	    public static void UpdateMetadata(DBExivImgAttribWrapper dbMetadata, ExifDataWrapper fullMetadata)
	    {
		    dbMetadata.CameraName = fullMetadata.CameraName;
		    dbMetadata.CameraModel = fullMetadata.CameraModel;
		    dbMetadata.LensMaker = fullMetadata.LensMaker;
		    dbMetadata.LensPrettyName = fullMetadata.LensPrettyName;
		    dbMetadata.Aperture = fullMetadata.FNumber;
		    dbMetadata.EV = fullMetadata.EV;
		    dbMetadata.FocusDistance = fullMetadata.FocusDistance;
		    dbMetadata.IsoSpeed = fullMetadata.IsoSpeed;
		    dbMetadata.ShutterSpeed = fullMetadata.ShutterSpeed;
		    dbMetadata.FocalLength = fullMetadata.FocalLength;
		    dbMetadata.FocalLength35 = fullMetadata.FocalLength35mm;
		    dbMetadata.MaxFocalLengh = fullMetadata.MaxFocalLength;
		    dbMetadata.MinFocalLength = fullMetadata.MinFocalLength;
		    dbMetadata.MeteringMode = fullMetadata.MeteringMode;
		    dbMetadata.LightSource = fullMetadata.LightSource;
		    dbMetadata.WhiteBalance = fullMetadata.WhiteBalance;
		    dbMetadata.ExivVersion = ExivWrapperVersion;
		    dbMetadata.IsFullFilled = true;
	    }

	    /// <summary>
	    /// Copies one record onto another in place, except for DateTime. The fullness flag comes
	    /// from the source, but the version is always reset to ExivWrapperVersion.
	    /// </summary>
	    public static void UpdateMetadata(DBExivImgAttribWrapper dbMetadata, DBExivImgAttribWrapper newMetadata)
	    {
		    dbMetadata.CameraName = newMetadata.CameraName;
		    dbMetadata.CameraModel = newMetadata.CameraModel;
		    dbMetadata.LensMaker = newMetadata.LensMaker;
		    dbMetadata.LensPrettyName = newMetadata.LensPrettyName;
		    dbMetadata.Aperture = newMetadata.Aperture;
		    dbMetadata.EV = newMetadata.EV;
		    dbMetadata.FocusDistance = newMetadata.FocusDistance;
		    dbMetadata.IsoSpeed = newMetadata.IsoSpeed;
		    dbMetadata.ShutterSpeed = newMetadata.ShutterSpeed;
		    dbMetadata.FocalLength = newMetadata.FocalLength;
		    dbMetadata.FocalLength35 = newMetadata.FocalLength35;
		    dbMetadata.MaxFocalLengh = newMetadata.MaxFocalLengh;
		    dbMetadata.MinFocalLength = newMetadata.MinFocalLength;
		    dbMetadata.MeteringMode = newMetadata.MeteringMode;
		    dbMetadata.LightSource = newMetadata.LightSource;
		    dbMetadata.WhiteBalance = newMetadata.WhiteBalance;
		    dbMetadata.ExivVersion = ExivWrapperVersion;
		    dbMetadata.IsFullFilled = newMetadata.IsFullFilled;
	    }

	    /// <summary>
	    /// When IsFull is false, only the capture time and the fullness flag are set. ER supplies
	    /// fewer fields, so CameraName, LensMaker, FocusDistance, the focal range and LightSource
	    /// stay at their defaults even for full metadata.
	    /// </summary>
	    public static DBExivImgAttribWrapper ConvertMiplExifToDbExivAttributes(ERMetadataWrapper metadata, FileInfo fileInfo)
	    {
			var attributes = new DBExivImgAttribWrapper();
		    var captureTime = GetImageCaptureTime(metadata, fileInfo);
			attributes.DateTime = captureTime;
			attributes.IsFullFilled = metadata.IsFull;
			if (metadata.IsFull)
			{
				attributes.Aperture = metadata.Aperture;
				attributes.CameraModel = metadata.CameraModel;
				attributes.IsoSpeed = metadata.Iso;
				attributes.LensPrettyName = metadata.LensModel;
				attributes.ShutterSpeed = metadata.ShutterSpeed;
				attributes.FocalLength = metadata.FocalLength;
				attributes.FocalLength35 = metadata.FocalLength35mm;
				attributes.WhiteBalance = metadata.WhiteBalance;
				attributes.MeteringMode = metadata.MeteringMode;
				attributes.EV = metadata.ExposureBias;
				attributes.ExivVersion = ExivWrapperVersion;
			}
			return attributes;
		}

	    /// <summary>
	    /// Uses the EXIF creation time when it parses, otherwise the file creation time, as Unix
	    /// seconds; both are stored as written, with no time zone.
	    /// </summary>
	    private static long GetImageCaptureTime(ExifDataWrapper metadata, FileInfo fileInfo)
	    {
		    DateTime? captureTime = DateTimeHelper.ParseDateTimeString(metadata.CreationTime);
		    return DateTimeHelper.GetUnixTimeSeconds(captureTime ?? DateTime.SpecifyKind(fileInfo.CreationTime, DateTimeKind.Unspecified));
	    }

	    /// <summary>
	    /// A null metadata does not throw here: a null string goes to ParseDateTimeString, and a
	    /// null parse result falls back to the file creation time.
	    /// </summary>
	    public static long GetImageCaptureTime(ERMetadataWrapper metadata, FileInfo fileInfo)
	    {
		    DateTime? captureTime = DateTimeHelper.ParseDateTimeString(metadata?.GetCaptureDateString());
		    return DateTimeHelper.GetUnixTimeSeconds(captureTime ?? DateTime.SpecifyKind(fileInfo.CreationTime, DateTimeKind.Unspecified));
	    }

	    /// <summary>
	    /// Returns null when neither reader yields metadata. exifLoader may be null, in which case
	    /// only ERWrapper is tried.
	    /// </summary>
	    public static ImageMetadata GetImageMetadataDTO(IExifLoader exifLoader, FileInfo fileInfo)
		{
			ImageMetadata imgMetadataDto = null;
			string filePath = fileInfo.FullName;
			var metadataER = ERWrapper.ReadExifData(filePath);
			if (metadataER != null)
			{
				int width, height;
				// EXIF orientations 5 to 8 include a quarter turn, so width and height swap to
				// give the displayed size. For example, a 6000x4000 image with orientation 6
				// becomes width 4000 and height 6000.
				if (metadataER.Orientation > 4)
				{
					height = metadataER.Width;
					width = metadataER.Height;
				}
				else
				{
					height = metadataER.Height;
					width = metadataER.Width;
				}

				imgMetadataDto = new ImageMetadata(ConvertMiplExifToDbExivAttributes(metadataER, fileInfo), fileInfo, width, height);
			}
			// The loader is consulted only when ERWrapper returned null, not when the ER metadata
			// is present but not full. Its width and height are used as given, with no orientation
			// swap.
			if (metadataER == null)
			{
				var metadataMipl = exifLoader?.ReadMetadata(filePath);
				if (metadataMipl != null)
				{
					imgMetadataDto = new ImageMetadata(ConvertMiplExifToDbExivAttributes(metadataMipl, fileInfo),
						fileInfo, metadataMipl.Width, metadataMipl.Height);
				}
			}
			return imgMetadataDto;
		}
	}
}
