/*
 * Checks how PreviewNameGenerator builds names and paths for the preview cache. A preview id joins
 * a key with its dashes removed, the size and a suffix. The preview file goes into two folder
 * levels named after the id's first two and next two characters, and the preview database sits in
 * a PreviewCache folder beside the catalog file.
 */
using System.IO;
using Sydalin.DAM.Core.Managers;
using Xunit;

namespace Sydalin.DAM.Tests.Helpers
{
    public class PreviewNameGeneratorTests
    {
        [Fact]
        public void PreviewFilesSpreadOverTwoFolderLevelsUnderThePreviewCache()
        {
            // "ab-cd" loses its dash and then has 256 and "x1" added, giving "abcd256x1".
            var id = PreviewNameGenerator.GetCachePreviewId("ab-cd", 256, "x1");
            var path = PreviewNameGenerator.GetPreviewFilePathById("/catalog", id);

            Assert.Equal("abcd256x1", id);
            // The folders come from the id: "ab" from its first two characters and "cd" from the
            // next two. The file is the id with a ".jpg" extension.
            Assert.Equal(Path.Combine("/catalog", "PreviewCache", "ab", "cd", "abcd256x1.jpg"), path);
        }

        [Fact]
        public void PreviewDatabaseLivesInThePreviewCacheBesideTheCatalog()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The catalog file doesn't need to exist. Only the folder around its path is used.
            var db = PreviewNameGenerator.GetPreviewDbFilePath(Path.Combine(folder, "catalog.db"));

            Assert.Equal(Path.Combine(folder, "PreviewCache", "cache_db.db"), db);
            // Getting the path also creates the PreviewCache folder, so the test has to delete the
            // temporary folder afterwards.
            Assert.True(Directory.Exists(Path.GetDirectoryName(db)));
            Directory.Delete(folder, true);
        }
    }
}
