/*
 * Tests the search box through the ISearchManager the shared registrations resolve, over a
 * DBManagerFake. Each search runs against an All Photos calendar node. The helper at the end
 * builds that node from gallery images with given capture dates, the same way the tree load's
 * smart-filter step does. Each test instance has its own gallery folder, fake database and
 * container, and disposes the folder at the end. The tests cover month names with a completion
 * suggestion, patterns that match no month, and file-name searches by words.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Managers;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Managers.Nodes;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Tests.Catalog;
using Sydalin.DAM.Tests.Gallery;
using Unity;
using Xunit;

namespace Sydalin.DAM.Tests.Search
{
    /// <summary>
    /// The search box through the SearchManager that the example's registrations build, over
    /// DBManagerFake, searching the All Photos calendar.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public sealed class SearchManagerTests : IDisposable
    {
        private readonly GalleryFolder _folder = new GalleryFolder();
        private readonly IUnityContainer _container;
        /// <summary>
        /// The same fake database instance goes into the container below and into the smart-filter
        /// manager in AllPhotos.
        /// </summary>
        private readonly DBManagerFake _db = new DBManagerFake(new DAMController(new TaskManager()));
        private readonly ISearchManager _search;

        public SearchManagerTests()
        {
            _container = SharedDamState.Registered(_folder.Folder, _db);
            _search = _container.Resolve<ISearchManager>();
        }

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public async Task AMonthFindsItsPhotosInEveryYearAndCompletesTheTypedName()
        {
            // There are March photos in both 2021 and 2022, plus June and July photos in 2021
            // only.
            var allPhotos = await AllPhotos(("a.jpg", "2021-03-07"), ("b.jpg", "2022-03-10"), ("c.jpg", "2021-06-01"), ("d.jpg", "2021-07-01"));

            // The suggestion is "march". No May photos exist, and the results hold only one March
            // entry per year.
            var results = _search.RequestSearch("ma", out var suggestion, allPhotos);

            Assert.Equal("march", suggestion);
            Assert.Equal(new[] { "All photos made in Mar 2021", "All photos made in Mar 2022" },
                results.OfType<MonthSearchResult>().Select(x => x.Header).OrderBy(x => x));
            Assert.Equal(2, results.Count);
        }

        [Fact]
        public async Task APatternNamingNoMonthFindsNone()
        {
            var allPhotos = await AllPhotos(("a.jpg", "2021-06-01"), ("b.jpg", "2021-07-01"));

            // The pattern "uary" matches no month that has photos, which gives no results and an
            // empty suggestion. A blank query also gives no results, but its suggestion is null.
            Assert.Empty(_search.RequestSearch("uary", out var suggestion, allPhotos));
            Assert.Equal(string.Empty, suggestion);
            Assert.Empty(_search.RequestSearch(" ", out suggestion, allPhotos));
            Assert.Null(suggestion);
        }

        [Fact]
        public async Task AFileNameSearchGathersEveryImageWhoseNameHoldsAllTheWords()
        {
            var allPhotos = await AllPhotos(("beach sun.jpg", "2021-03-07"), ("beach.jpg", "2022-05-01"), ("town.jpg", "2021-03-07"));

            // A file-name search returns one result that counts its images. "beach" matches two
            // names, while "beach sun" matches only the name that holds both words.
            Assert.Equal(2, ((FileNameSearchResult)_search.RequestSearch("beach", out _, allPhotos).Single()).ImagesCount);
            Assert.Equal(1, ((FileNameSearchResult)_search.RequestSearch("beach sun", out _, allPhotos).Single()).ImagesCount);
            Assert.Empty(_search.RequestSearch("harbour", out _, allPhotos));
        }

        /// <summary>
        /// The All Photos calendar as the tree load's smart-filter step builds it; the fake catalog
        /// has no filter row, so the node has no query.
        /// </summary>
        private async Task<AllPhotosNodeModel> AllPhotos(params (string name, string captured)[] images)
        {
            var storage = _container.Resolve<DAMStorage>();
            var nodeManager = _container.Resolve<INodeManager>();
            var imagesManager = _container.Resolve<IImagesManager>();
            var smartFilters = new SmartFilterNodeManager(storage, _db, nodeManager, imagesManager, _container.Resolve<ISmartFilterNameConverter>());
            // Each photo is placed at noon on its date rather than at midnight, so a time-zone
            // shift of less than twelve hours cannot move it to another day.
            var models = images.Select(x => _folder.Add(x.name, DateTime.Parse(x.captured).AddHours(12))).ToList();
            // The query is null, and the models are passed in directly; the result is cast to the
            // All Photos node type.
            return (AllPhotosNodeModel)await smartFilters.GetSmartFilterModelAsync(DefaultSmartFiltersEnum.AllPhotos, null, storage, nodeManager, imagesManager, _db, models);
        }
    }
}
