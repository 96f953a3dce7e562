using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Common.Core.Interfaces;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models.Import.DataModels;
using Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers;
using Sydalin.DAM.Core.Models.Import.ImportActions;
using Sydalin.DAM.Infrastructure.Enums.Import;
using Xunit;

namespace Sydalin.DAM.Tests.Import
{
    /// <summary>
    /// The placement step of the organizers: Organize itself needs catalog folder models (WPF), so
    /// the organizer's own grouping and folder steps are called as OrganizeInFileSystem calls them,
    /// and the lazy image list is enumerated as the catalog step would.
    /// </summary>
    public class ImportOrganizersTests : IDisposable
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly ImportOrganizersFactory _factory = new ImportOrganizersFactory(new ExifLoader(),
            (NodeManager)FormatterServices.GetUninitializedObject(typeof(NodeManager)));

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void CopyImportFilesAnImageUnderItsCaptureYearMonthAndDay()
        {
            var source = Image("src/a.jpg");
            var organizer = _factory.GetImagesOrganizer(OrganizeFoldersType.YearMonthDay, ImportImageActionType.Copy, false);

            var placed = Place(organizer, source, "src");

            Assert.Equal(Full("dest/2021/03/07/a.jpg"), placed.Single().FileInfo.FullName);
            Assert.True(File.Exists(Full("dest/2021/03/07/a.jpg")));
            Assert.True(File.Exists(source));
        }

        [Theory]
        [InlineData(OrganizeFoldersType.OneDestinationFolder, ImportImageActionType.Move, "dest/a.jpg")]
        [InlineData(OrganizeFoldersType.ExistingStructure, ImportImageActionType.Move, "dest/src/sub/a.jpg")]
        [InlineData(OrganizeFoldersType.YearMonth, ImportImageActionType.Copy, "dest/2021/03/a.jpg")]
        public void EachLayoutPlacesTheFileAndOnlyMoveTakesItAway(OrganizeFoldersType layout, ImportImageActionType action, string expected)
        {
            var source = Image("src/sub/a.jpg");
            var organizer = _factory.GetImagesOrganizer(layout, action, true);

            var placed = Place(organizer, source, "src");

            Assert.Equal(Full(expected), placed.Single().FileInfo.FullName);
            Assert.True(File.Exists(Full(expected)));
            Assert.Equal(action == ImportImageActionType.Copy, File.Exists(source));
        }

        [Fact]
        public void SameNamedFileIsSkippedWhenEqualInLengthAndKeptBesideOtherwise()
        {
            var source = new FileInfo(Image("src/a.jpg"));
            var destination = Directory.CreateDirectory(Full("dest"));
            source.CopyTo(Full("dest/a.jpg"));
            File.WriteAllText(Full("dest/b.jpg"), "other");

            Assert.Null(new MoveImageAction().Execute(source, destination));
            Assert.True(File.Exists(source.FullName));
            var renamed = new CopyImageAction().Execute(source.CopyTo(Full("src/b.jpg")), destination);
            Assert.Equal(Full("dest/b (1).jpg"), renamed.FullName);
            Assert.Equal("other", File.ReadAllText(Full("dest/b.jpg")));
            Assert.Throws<ArgumentOutOfRangeException>(() => _factory.GetImagesOrganizer((OrganizeFoldersType)9, ImportImageActionType.Copy, false));
        }

        private string Full(string relative)
        {
            return Path.Combine(_folder, relative);
        }

        private string Image(string relative)
        {
            var path = Full(relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            TestJpeg.Write(path, 8, 8, "2021:03:07 12:00:00");
            return path;
        }

        private List<ImageMetadata> Place(IFolderStructureOrganizer organizer, string file, string sourceFolder)
        {
            var images = new[] { ExivAttributesHelper.GetImageMetadataDTO(new ExifLoader(), new FileInfo(file)) };
            var source = new DirectoryInfo(Full(sourceFolder));
            var destination = Directory.CreateDirectory(Full("dest"));
            var type = organizer.GetType();
            object Call(string name, params object[] args) => type.GetMethod(name, Hidden).Invoke(organizer, args);
            switch (organizer)
            {
                case OneFolderStructureOrganizer _:
                    return images.Select(x => (ImageMetadata)Call("CreateImageData", x, destination)).ToList();
                case ExistingStructureOrganizer _:
                    var comparer = (IEqualityComparer<DirectoryInfo>)type.GetProperty("DirsComparer", Hidden).GetValue(organizer);
                    return Enumerate(images.GroupBy(x => x.FileInfo.Directory, comparer).Select(g => Call("CreateImportFolder", source, destination, g)));
                case YearMonthStructureOrganizer _:
                    return Enumerate(images.GroupBy(x => ((int, int))Call("GetYearMonth", x)).Select(g => Call("CreateImportFolder", g, destination)));
                default:
                    return Enumerate(images.GroupBy(x => ((int, int, int))Call("GetYearMonthDay", x)).Select(g => Call("CreateImportFolder", destination, g)));
            }
        }

        private static List<ImageMetadata> Enumerate(IEnumerable<object> folders)
        {
            return folders.Cast<ImportFolderDTO>().SelectMany(x => x.ImagesData).ToList();
        }
    }
}
