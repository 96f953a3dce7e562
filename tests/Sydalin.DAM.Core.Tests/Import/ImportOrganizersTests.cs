using System;
using System.IO;
using System.Threading.Tasks;
using Sydalin.DAM.Core.Models.Import;
using Sydalin.DAM.Core.Models.Import.ImportActions;
using Sydalin.DAM.Infrastructure.Enums.Import;
using Sydalin.DAM.Tests.Catalog;
using Unity;
using Xunit;

namespace Sydalin.DAM.Tests.Import
{
    /// <summary>
    /// The placement step of a folder import. The organizers lay files out into the catalog folder
    /// model the import goes to, whose constructor needs WPF, so here they are reached only as far
    /// as the importer's choice of layout; the copy and move actions they place each file with are
    /// checked on their own.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public class ImportOrganizersTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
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
        }

        [Fact]
        public async Task AnUnknownLayoutIsRefusedBeforeAnyFileMoves()
        {
            var container = SharedDamState.Registered(_folder);
            var source = Image("src/a.jpg");

            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() =>
                container.Resolve<IFolderImporter>().AddNewFolderAsync(Full("src"), null, ImportImageActionType.Move, (OrganizeFoldersType)9, false));
            Assert.True(File.Exists(source));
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
    }
}
