using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.Core.Interfaces;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.Models.Import.DataModels;
using Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers;
using Sydalin.DAM.Core.Models.Import.ImportActions;
using Xunit;

namespace Sydalin.DAM.Tests.Import
{
    /// <summary>
    /// The year/month and year/month/day organizers place a photo by the date written in its EXIF,
    /// whatever the machine's time zone. Organize itself needs catalog folder models (WPF), so the
    /// organizer's grouping and folder steps are called as OrganizeInFileSystem calls them.
    /// </summary>
    public class CaptureDateFoldersTests : IDisposable
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void PhotosNearMidnightGoToTheFoldersOfTheirExifDates()
        {
            // Early in the morning and late at night: read as local time, they fall into the day
            // before east of UTC and into the day after west of it.
            var early = Metadata("early.jpg", "2021:03:01 05:00:00");
            var late = Metadata("late.jpg", "2019:12:31 23:30:00");

            var yearMonth = new YearMonthStructureOrganizer(new ExifLoader(), new CopyImageAction(), null, false);
            var yearMonthDay = new YearMonthDayStructureOrganizer(new ExifLoader(), new CopyImageAction(), null, false);

            Assert.Equal(Full("2021/03/early.jpg"), Place<(int, int)>(yearMonth, "GetYearMonth", early));
            Assert.Equal(Full("2019/12/late.jpg"), Place<(int, int)>(yearMonth, "GetYearMonth", late));
            Assert.Equal(Full("2021/03/01/early.jpg"), Place<(int, int, int)>(yearMonthDay, "GetYearMonthDay", early));
            Assert.Equal(Full("2019/12/31/late.jpg"), Place<(int, int, int)>(yearMonthDay, "GetYearMonthDay", late));
        }

        private string Full(string relative)
        {
            return Path.Combine(_folder, "dest", relative);
        }

        private ImageMetadata Metadata(string name, string captureDate)
        {
            var path = Path.Combine(_folder, name);
            TestJpeg.Write(path, 8, 8, captureDate);
            return ExivAttributesHelper.GetImageMetadataDTO(new ExifLoader(), new FileInfo(path));
        }

        /// <summary>
        /// Groups the photo by the organizer's date key and makes its folder under dest, as
        /// OrganizeInFileSystem does, and returns where the photo was copied.
        /// </summary>
        private string Place<TKey>(BaseFolderStructureOrganizer organizer, string keyMethod, ImageMetadata image)
        {
            var type = organizer.GetType();
            var destination = Directory.CreateDirectory(Path.Combine(_folder, "dest"));
            var group = new[] { image }.GroupBy(x => (TKey)type.GetMethod(keyMethod, Hidden).Invoke(organizer, new object[] { x })).Single();
            var createFolder = type.GetMethod("CreateImportFolder", Hidden);
            var args = createFolder.GetParameters()[0].ParameterType == typeof(DirectoryInfo) ? new object[] { destination, group } : new object[] { group, destination };
            return ((ImportFolderDTO)createFolder.Invoke(organizer, args)).ImagesData.Single().FileInfo.FullName;
        }
    }
}
