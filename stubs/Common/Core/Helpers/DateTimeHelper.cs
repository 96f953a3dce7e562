// Stand-in for Common.Core.Helpers.DateTimeHelper (outside editor framework): working replacement, Unix-time and EXIF date conversions.
using System;
using System.Globalization;
using System.IO;

namespace Common.Core.Helpers
{
    public static class DateTimeHelper
    {
        private static readonly string[] ExifDateFormats =
        {
            "yyyy:MM:dd HH:mm:ss",
            "yyyy:MM:dd HH:mm:ss.FFF",
            "yyyy:MM:dd HH:mm",
            "yyyy:MM:dd",
            "yyyy-MM-dd HH:mm:ss",
            "yyyy-MM-ddTHH:mm:ss"
        };

        /// <summary>
        /// Seconds since 1970-01-01 UTC; a Local value is taken as local time, an Unspecified one (an
        /// EXIF time, which has no zone) as UTC, as the library reads the seconds back.
        /// </summary>
        public static long GetUnixTimeSeconds(DateTime dateTime)
        {
            return new DateTimeOffset(dateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTime, DateTimeKind.Utc) : dateTime).ToUnixTimeSeconds();
        }

        /// <summary>
        /// The time of the Unix seconds as written (read as UTC); 0 (no date) gives the creation
        /// time of the file at <paramref name="filePath"/>, or DateTime.MinValue when it does not
        /// exist.
        /// </summary>
        public static DateTime GetDateTimeFromUnixSeconds(long seconds, string filePath)
        {
            if (seconds != 0)
            {
                return DateTimeOffset.FromUnixTimeSeconds(seconds).DateTime;
            }

            return !string.IsNullOrEmpty(filePath) && File.Exists(filePath)
                ? File.GetCreationTime(filePath)
                : DateTime.MinValue;
        }

        /// <summary>The current time in Unix seconds.</summary>
        public static long GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>The current time in Unix seconds, as text (used as a backup name).</summary>
        public static string GetTimeStampString()
        {
            return GetTimeStamp().ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Parses an EXIF date ("2020:09:13 14:30:00", no zone) or a plain date text; null if neither.</summary>
        public static DateTime? ParseDateTimeString(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            var trimmed = text.Trim().TrimEnd('\0');
            if (DateTime.TryParseExact(trimmed, ExifDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var exifDate))
            {
                return exifDate;
            }

            if (DateTime.TryParse(trimmed, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return date;
            }

            return null;
        }
    }
}
