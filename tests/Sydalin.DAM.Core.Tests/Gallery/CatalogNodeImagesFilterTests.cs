/*
 * Tests the gallery filters: the multi filter combines marks, the single filter replaces its
 * selection, sort settings are kept per node, and the trash filter has its own ordering. Images
 * come from a GalleryFolder, whose Add takes a name, a capture time and, optionally, a rating and
 * a size. The filters read and save their state through gallery.Settings under a node key. Names
 * joins the filtered file names in output order, so each order check is a single string compare.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Filtering;
using Sydalin.DAM.Core.Models.Filtering.ImagesFilters;
using Sydalin.DAM.Infrastructure.DataModels;
using Sydalin.DAM.Infrastructure.Enums;
using Xunit;

namespace Sydalin.DAM.Tests.Gallery
{
    public class CatalogNodeImagesFilterTests
    {
        /// <summary>
        /// A fixed base time makes every ordering depend only on the offsets added to it.
        /// </summary>
        private static readonly DateTime Noon = new DateTime(2024, 5, 1, 12, 0, 0);

        private static string Names(CatalogNodeImagesFilter filter, params IDAMImageModel[] images)
        {
            return string.Join(",", filter.FilterImages(images).Select(x => x.GetFileName()));
        }

        [Fact]
        public void FiltersByMarksTogetherAndSortsByCaptureTime()
        {
            using (var gallery = new GalleryFolder())
            {
                var late = gallery.Add("late.jpg", Noon.AddHours(2));
                var early = gallery.Add("early.jpg", Noon);
                var middle = gallery.Add("middle.jpg", Noon.AddHours(1));
                late.SetImageFlag(ImageFlagType.Pick);
                early.SetColorType(ImageColorType.Red);
                var filter = new CatalogNodeImagesMultiFilter(gallery.Settings, "node");

                // With no mark set, every image is shown, sorted by capture time whatever the
                // input order.
                Assert.Equal("early.jpg,middle.jpg,late.jpg", Names(filter, late, early, middle));
                filter.SetFilterSettings(FilterTypeEnum.Picks);
                Assert.Equal("late.jpg", Names(filter, late, early, middle));
                filter.SetFilterSettings(FilterTypeEnum.ColorRed);
                // Red is added to Picks, and images with either mark are shown.
                Assert.Equal("early.jpg,late.jpg", Names(filter, late, early, middle));
                filter.SetFilterSettings(FilterTypeEnum.Picks);
                // Setting Picks again toggles it off, leaving only Red.
                Assert.Equal("early.jpg", Names(filter, late, early, middle));
                // Clearing the last mark falls back to all photos rather than an empty gallery.
                filter.SetFilterSettings(FilterTypeEnum.ColorRed);
                Assert.Equal(FilterTypeEnum.AllPhotos, filter.GetFilterSettings().AttributesFilter);
                Assert.Equal(3, filter.FilterImages(new[] { late, early, middle }).Count);
            }
        }

        [Fact]
        public void StarsMatchExactlyInTheMultiFilterAndAtLeastInTheSingleFilter()
        {
            using (var gallery = new GalleryFolder())
            {
                // Image rN gets rating N and a capture time N minutes after noon.
                var images = Enumerable.Range(0, 6).Select(r => gallery.Add("r" + r + ".jpg", Noon.AddMinutes(r), r)).ToArray();
                var multi = new CatalogNodeImagesMultiFilter(gallery.Settings, "multi");
                var single = new CatalogNodeImagesSingleFilter(gallery.Settings, "single");

                multi.SetFilterSettings(FilterTypeEnum.ThreeStars);
                single.SetFilterSettings(FilterTypeEnum.ThreeStars);
                Assert.Equal("r3.jpg", Names(multi, images));
                // For the same ThreeStars setting, the multi filter matches rating 3 exactly and
                // the single filter matches 3 and above.
                Assert.Equal("r3.jpg,r4.jpg,r5.jpg", Names(single, images));
                // The single filter replaces the selection instead of adding to it.
                single.SetFilterSettings(FilterTypeEnum.Unstarred);
                Assert.Equal("r0.jpg", Names(single, images));
            }
        }

        [Fact]
        public void SortSettingsAreKeptPerNodeAndTiesFallBackToCaptureTimeThenName()
        {
            using (var gallery = new GalleryFolder())
            {
                // The third argument is the rating and the fourth the size. a and B tie on rating
                // and capture time, so only their names separate them.
                var a = gallery.Add("a.jpg", Noon, 3, 300);
                var b = gallery.Add("B.jpg", Noon, 3, 100);
                var c = gallery.Add("c.JPG", Noon.AddHours(-1), 1, 200);
                var filter = new CatalogNodeImagesMultiFilter(gallery.Settings, "node");

                filter.SetSortSettings(new SortSettingsDataModel(SortTypeEnum.ByRating, ListSortDirection.Ascending));
                // The tie puts "B.jpg" before "a.jpg", an ordinal order where upper case sorts
                // first.
                Assert.Equal("c.JPG,B.jpg,a.jpg", Names(filter, a, b, c));
                filter.SetSortSettings(new SortSettingsDataModel(SortTypeEnum.ByRating, ListSortDirection.Descending));
                // Descending reverses the whole order, ties included: a now comes before B.
                Assert.Equal("a.jpg,B.jpg,c.JPG", Names(filter, a, b, c));
                filter.SetSortSettings(new SortSettingsDataModel(SortTypeEnum.BySize, ListSortDirection.Ascending));
                Assert.Equal("B.jpg,c.JPG,a.jpg", Names(filter, a, b, c));
                filter.SetSortSettings(new SortSettingsDataModel(SortTypeEnum.ByExtension, ListSortDirection.Ascending));
                // ".JPG" sorts before ".jpg" by the same ordinal rule; the two ".jpg" files then
                // fall back to their names.
                Assert.Equal("c.JPG,B.jpg,a.jpg", Names(filter, a, b, c));

                // Another filter for the same node reads the saved sort; other nodes keep the default.
                Assert.Equal(SortTypeEnum.ByExtension, new CatalogNodeImagesMultiFilter(gallery.Settings, "node").GetSortSettings().SortType);
                // A node with no saved sort gets ByDate.
                Assert.Equal(SortTypeEnum.ByDate, new CatalogNodeImagesMultiFilter(gallery.Settings, "other").GetSortSettings().SortType);
            }
        }

        [Fact]
        public void TrashShowsOnlyExistingFilesMostRecentlyTrashedFirst()
        {
            using (var gallery = new GalleryFolder())
            {
                var older = gallery.Add("older.jpg", Noon);
                var newer = gallery.Add("newer.jpg", Noon);
                var gone = gallery.Add("gone.jpg", Noon);
                older.SetTrashedDate(1000);
                newer.SetTrashedDate(2000);
                gone.SetTrashedDate(3000);
                // gone.jpg has the latest trashed date but no file on disk, so it is dropped.
                File.Delete(Path.Combine(gallery.Folder, "gone.jpg"));
                var filter = new TrashImagesFilter(gallery.Settings, "trash");

                filter.SetSortSettings(new SortSettingsDataModel(SortTypeEnum.ByName, ListSortDirection.Ascending));

                // Although ByName ascending is set, the result is newest trashed first (2000
                // before 1000), so this sort setting does not change the trash order.
                Assert.Equal("newer.jpg,older.jpg", Names(filter, older, newer, gone));
            }
        }
    }
}
