/*
 * Tests CatalogsHistoryManager, which keeps recent catalog paths in the shared settings'
 * CatalogsHistory and publishes the whole list on CatalogsHistoryCollectionChanged after each
 * change. The events go through a private EventAggregator, and every published list is recorded in
 * _published.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.Managers;
using Xunit;

namespace Sydalin.DAM.Tests.Catalog
{
    [Collection(SharedDamState.Name)]
    public class CatalogsHistoryManagerTests
    {
        private readonly EventAggregator _events = new EventAggregator();
        private readonly List<List<string>> _published = new List<List<string>>();
        private readonly CatalogsHistoryManager _manager;

        public CatalogsHistoryManagerTests()
        {
            // History is process-wide, so it is emptied before each test.
            SharedDamState.Settings().CatalogsHistory = new List<string>();
            _events.GetEvent<DAMEvents.CatalogsHistoryCollectionChanged>().Subscribe(_published.Add);
            _manager = new CatalogsHistoryManager(_events);
        }

        [Fact]
        public void RecentCatalogsAreKeptNewestFirstAndAnnounced()
        {
            _manager.AddCatalogToHistory("/a/Catalog.db");
            _manager.AddCatalogToHistory("/b/Catalog.db");

            Assert.Equal(new[] { "/b/Catalog.db", "/a/Catalog.db" }, SharedDamState.Settings().CatalogsHistory);
            Assert.Equal(new[] { "/b/Catalog.db", "/a/Catalog.db" }, _published.Last());
        }

        [Fact]
        public void ReopenedCatalogMovesToTheFrontWithoutDuplicateAndTheListHoldsTen()
        {
            for (var i = 0; i < 12; i++)
            {
                _manager.AddCatalogToHistory("/c" + i + "/Catalog.db");
            }

            // Trace: twelve additions keep c11 down to c2, ten entries. "/C5/CATALOG.DB" matches
            // "/c5/Catalog.db" ignoring case, so the old entry is removed and the new spelling
            // goes to the front. That gives C5, c11 to c6, then c4, c3, c2, still ten, with c2
            // last.
            _manager.AddCatalogToHistory("/C5/CATALOG.DB");
            var history = SharedDamState.Settings().CatalogsHistory;

            Assert.Equal(10, history.Count);
            Assert.Equal("/C5/CATALOG.DB", history[0]);
            Assert.DoesNotContain("/c5/Catalog.db", history);
            Assert.Equal("/c11/Catalog.db", history[1]);
            Assert.Equal("/c2/Catalog.db", history[9]);
        }

        [Fact]
        public void ClearingEmptiesTheHistoryAndAnnouncesAnEmptyList()
        {
            _manager.AddCatalogToHistory("/a/Catalog.db");

            _manager.ClearCatalogsHistory();

            Assert.Empty(SharedDamState.Settings().CatalogsHistory);
            // Clearing also publishes, and what it publishes is an empty list.
            Assert.Empty(_published.Last());
        }
    }
}
