using System;
using System.IO;
using Common.Core.Interfaces;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers;
using Sydalin.DAM.Core.Models.Import.ImportActions;
using Xunit;

namespace Sydalin.DAM.Tests.Import
{
    /// <summary>
    /// The year/month and year/month/day organizers file a photo under the date written in its
    /// EXIF, whatever the machine's time zone (the suite runs under UTC and under another zone).
    /// Organize itself needs catalog folder models (WPF), so the organizers' date keys are taken
    /// as OrganizeInFileSystem groups by them.
    /// </summary>
    public class CaptureDateFoldersTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void PhotosNearMidnightAreFiledUnderTheDatesOfTheirExif()
        {
            // Early in the morning and late at night: read as local time, they fall into the day
            // before east of UTC and into the day after west of it.
            var early = Metadata("early.jpg", "2021:03:01 05:00:00");
            var late = Metadata("late.jpg", "2019:12:31 23:30:00");
            var yearMonthDay = new YearMonthDayStructureOrganizer(new ExifLoader(), new CopyImageAction(), null, false);

            Assert.Equal((2021, 3), YearMonthStructureOrganizer.GetYearMonth(early));
            Assert.Equal((2019, 12), YearMonthStructureOrganizer.GetYearMonth(late));
            Assert.Equal((2021, 3, 1), yearMonthDay.GetYearMonthDay(early));
            Assert.Equal((2019, 12, 31), yearMonthDay.GetYearMonthDay(late));
        }

        private ImageMetadata Metadata(string name, string captureDate)
        {
            var path = Path.Combine(_folder, name);
            TestJpeg.Write(path, 8, 8, captureDate);
            return ExivAttributesHelper.GetImageMetadataDTO(new ExifLoader(), new FileInfo(path));
        }
    }
}
