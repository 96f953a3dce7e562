using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Files.Extensions;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Core.Storages;
using Prism.Events;
using Unity;

namespace Sydalin.DAM.Core.Managers
{
    /// <summary>
    /// Manager which responsible for search in DAM
    /// </summary>
    public class SearchManager : ISearchManagerExtended
    {
        private readonly INodeManager _nodeManager;
        private readonly DAMStorage _storage;
        private readonly IDAMSettings _settings;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Character witch using to separate words in pattern. 
        /// Use this character to get each word from pattern.
        /// </summary>
        public char PatternPartsSeparator { get; } = ' ';

        /// <summary>
        /// Current node from which search was started.
        /// </summary>
        public CatalogNodeModel CurrentSelectedNode => _nodeManager.CurrentNode;

        /// <summary>
        /// Root folder node, needed to provide additional data to the search.
        /// </summary>
        public CatalogNodeModel RootFolder => _nodeManager.RootFolder;

        /// <summary>
        /// All Photos node, needed to provide additional data to the search.
        /// </summary>
        public AllPhotosNodeModel AllPhotosNodeModel => _nodeManager.AllPhotosNodeModel;

        [InjectionConstructor]
        public SearchManager(INodeManager nodeManager, DAMStorage storage, IDAMSettings settings, IEventAggregator eventAggregator)
        {
            // The node manager, storage and settings are required and fail fast here; the event
            // aggregator is stored as given and may be null.
            _nodeManager = nodeManager.OrThrowIfNull(nameof(nodeManager));
            _storage = storage.OrThrowIfNull(nameof(storage));
            _settings = settings.OrThrowIfNull(nameof(settings));
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Search results based on the specified pattern, round optional node.
        /// </summary>
        /// <param name="pattern">String, that must be redeemed.</param>
        /// <param name="suggestion">Suggestion for the string.</param>
        /// <param name="node">Where to look for results.</param>
        /// <returns>Enumeration of results.</returns>
        public List<SearchResult> RequestSearch(string pattern, out string suggestion, CatalogNodeModel node = null)
        {
            // Stays null when the pattern is blank; otherwise SearchByMonth overwrites it, with an
            // empty string when no month matches.
            suggestion = null;
            var results = new List<SearchResult>();

            // A null, empty or whitespace-only pattern returns an empty list without touching the
            // catalog.
            if (!string.IsNullOrWhiteSpace(pattern))
            {
                // Order of results is fixed: month matches first, then the single file-name
                // result, then folder matches.
                results = results
                    .Concat(SearchByMonth(pattern, out suggestion))
                    .Concat(SearchByFileName(pattern, node))
                    .Concat(SearchByFolderName(pattern, node))
                    .ToList();
            }

            return results;
        }

        /// <summary>
        /// Search for images named according to the template.
        /// </summary>
        /// <param name="pattern">String, that must be redeemed</param>
        /// <param name="node">Node for search</param>
        /// <returns>Enumeration, that includes results.</returns>
        public IEnumerable<FileNameSearchResult> SearchByFileName(string pattern, CatalogNodeModel node = null)
        {
            // At most one entry is ever added: all matching images are grouped under one file-name
            // result.
            var results    = new List<FileNameSearchResult>();
            var foundItems = GetAllImagesByPattern(pattern, node);

            if (foundItems.HasItems())
            {
                results.Add(CreateFileNameSearchResult(pattern, foundItems));
            }

            return results;
        }

        /// <summary>
        /// Search folders name such as pattern.
        /// </summary>
        /// <param name="pattern">Pattern.</param>
        /// <param name="node">Node for search</param>
        /// <returns>Enumeration, that includes results.</returns>
        public IEnumerable<FolderNodeSearchResult> SearchByFolderName(string pattern, CatalogNodeModel node = null)
        {
            // Stays empty when the pattern cannot be split into key words.
            var results = Enumerable.Empty<FolderNodeSearchResult>();

            // Check, if pattern valid.
            if (pattern.TrySplit(PatternPartsSeparator, out var keyWords))
            {
                // Check, if input node is null, and if it so, search in Root folder.
                if (node == null)
                {
                    // With no node given the search covers everything under the root folder.
                    node = RootFolder;
                }
                
                // Select recursively all nodes in input node (root node, which are catalogNodes), find needed names, and return appropriate nodes.
                results = node.Children
                    .SelectManyRecursive(x => x.Children)
                    .WhereSelectMatchesAll(x => x.Name, keyWords) // Important to call WhereSelectMatchesAll before OfType<FolderNodeModel>, when does filtration, and than additionaly returns needed values
                    .OfType<FolderNodeModel>()                  // because Select +> WhereSelectMatchesAll is not working correctly with polymorphism.
                    .Select(CreateFolderNodeSearchResult);
            }

            // The query is lazy, so the tree is walked each time the result is enumerated, not
            // when this method returns.
            return results;
        }

        /// <summary>
        /// Search by month in All Photos folder.
        /// </summary>
        /// <param name="pattern">pattern</param>
        /// <param name="suggestion">Suggestion for the string.</param>
        /// <returns>Results.</returns>
        public IEnumerable<MonthSearchResult> SearchByMonth(string pattern, out string suggestion)
        {
            var results = Enumerable.Empty<MonthSearchResult>();
            // Empty rather than null, so a month miss still overwrites the null set by
            // RequestSearch.
            suggestion = string.Empty;

            var month = SearchByDateHelper.GetMonthByPattern(pattern);
            if (month != null)
            {
                var nodes = AllPhotosNodeModel.GetMonthNodeModels(month.Number);
                if (nodes.HasItems())
                {
                    // Completes the typed prefix with the rest of the month name while keeping the
                    // user's own letters and case; for example a typed "Ja" with the name
                    // "January" gives "Ja" + "nuary".
                    suggestion = pattern + month.Name.Remove(0, pattern.Length);
                    // One result per matching month node, which may be several when the month
                    // appears in more than one year.
                    results = nodes.Select(x => CreateMonthSearchResult(x));
                }
            }

            return results;
        }

        /// <summary>
        /// Save search result collection to the settings to use them next time.
        /// </summary>
        /// <param name="searchResults">Search result collection.</param>
        public void SaveSearchResults(IEnumerable<RecentSearchDataModel> searchResults)
        {
            _settings.SetLastSearchResults(searchResults);
        }

        /// <summary>
        /// Gets only validated search results by input recent search data models.
        /// </summary>
        /// <param name="recentSearchDataModels">Input recent datamodels.</param>
        /// <param name="removedDataModels">Removed because they are invalid.</param>
        /// <returns>Enumeration of search results.</returns>
        public IEnumerable<SearchResult> GetValidatedSearchResults(IEnumerable<RecentSearchDataModel> recentSearchDataModels, out List<RecentSearchDataModel> removedDataModels)
        {
            var validSearchResults = new List<SearchResult>();
            // Receives every data model whose target could no longer be found, so the caller can
            // drop them from the saved list.
            removedDataModels      = new List<RecentSearchDataModel>();

            foreach (var dataModel in recentSearchDataModels)
            {
                var searchResult = CreateRecentSearchResult(dataModel);

                if (searchResult != null)
                {
                    validSearchResults.Add(searchResult);
                }
                else
                {
                    removedDataModels.Add(dataModel);
                }
            }

            return validSearchResults;
        }

        /// <summary>
        /// Creates enumeration of search result for recent search result data model by id (casts to the SearchResult type).
        /// </summary>
        /// <param name="recentResult">Recen search result.</param>
        /// <returns>Enumeration of search result for recent search result data model by id.</returns>
        public SearchResult CreateRecentSearchResult(RecentSearchDataModel recentResult)
        {
            // Stays null for any search type not listed below, which puts that model among the
            // removed ones.
            SearchResult searchResult        = null;
            var          id                  = recentResult.Id;

            switch (recentResult.Type)
            {
                case SearchType.FileName:
                    // For file-name entries the id is used as a search pattern again, so the
                    // result reflects the catalog as it is now.
                    searchResult = SearchByFileName(id).FirstOrDefault();
                    break;
                case SearchType.FolderNode:
                    searchResult = GetFolderNodeSearchResult(id);
                    break;
                case SearchType.Month:
                    searchResult = GetMonthSearchResult(id);
                    break;
            }

            // Marked as recent so it can be told apart from results of a fresh search.
            searchResult?.SetIsRecentResult(true);

            return searchResult;
        }

        /// <summary>
        /// Gets las recent search results from the settings.
        /// </summary>
        /// <returns>Enumeration of recent seatch results.</returns>
        public IEnumerable<RecentSearchDataModel> GetLastSearchResults()
        {
            return _settings.LastSearchResults;
        }

        /// <summary>
        /// Create search query from requested string.
        /// </summary>
        /// <param name="query">Query.</param>
        /// <param name="images">Images by requested query.</param>
        public void SetImagesAsSearchResult(string query, List<IDAMImageModel> images)
        {
            _nodeManager.CreateSearchQuery(query, images);
        }

        /// <summary>
        /// Selects catalog node from all nodes on left side.
        /// </summary>
        /// <param name="node">Node, that needed to be selected.</param>
        public void SelectCatalogNode(CatalogNodeModel node)
        {
            // Does nothing when no navigator is set.
            _nodeManager.NodeNavigator?.SetCurrentNode(node, true);
        }

        /// <summary>
        /// Returns an empty list, never null, when the pattern has no key words.
        /// </summary>
        private List<IDAMImageModel> GetAllImagesByPattern(string pattern, CatalogNodeModel node = null)
        {
            var foundItems = new List<IDAMImageModel>();

            // Check, if pattern valid.
            if (pattern.TrySplit(PatternPartsSeparator, out var keyWords))
            {
                // Check, if input node is null, and if it so, search in Root folder.
                if (node == null)
                {
                    node = RootFolder;
                }
                
                // Return items, which names contains all key words.
                foundItems = node.GetAllVisibleNodeImages()
                    .WhereSelectMatchesAll(x => x.GetFileName(), keyWords)
                    .ToList();
            }

            return foundItems;
        }

        /// <summary>
        /// Creates folder node search result by folder path.
        /// </summary>
        /// <param name="folderPath">Folder node path.</param>
        /// <returns>Folder node search result.</returns>
        private FolderNodeSearchResult GetFolderNodeSearchResult(string folderPath)
        {
            FolderNodeSearchResult searchResult = null;

            if (NodeManagerHelper.TryGetDirectory(folderPath, _storage, out var node))
            {
                searchResult = CreateFolderNodeSearchResult(node);
            }

            return searchResult;
        }

        /// <summary>
        /// Creates month search result by folder path.
        /// </summary>
        /// <param name="sId">This variable should be transformable to the double.
        /// Transforms to the DateTime, after that gets all images by date and creates MonthSearchResult.</param>
        /// <returns>Month search result.</returns>
        private MonthSearchResult GetMonthSearchResult(string sId)
        {
            MonthSearchResult searchResult = null;
            // The id is an OLE Automation date stored as a double; an id that fails to parse
            // yields no result.
            if (double.TryParse(sId, out var date))
            {
                var month        = DateTime.FromOADate(date);
                // Null when that month no longer has a node in All Photos, which makes the recent
                // entry invalid.
                var monthsFolder = AllPhotosNodeModel.GetMonthNodeModel(month);

                if (monthsFolder != null)
                {
                    searchResult = CreateMonthSearchResult(monthsFolder);
                }
            }

            return searchResult;
        }

        private FileNameSearchResult CreateFileNameSearchResult(string pattern, List<IDAMImageModel> foundImages)
        {
            // The images are captured now; running the action later shows this list even if the
            // catalog has changed since.
            return new FileNameSearchResult(pattern, foundImages.Count,
                () =>
                {
                    SetImagesAsSearchResult(pattern, foundImages);
                });
        }

        private FolderNodeSearchResult CreateFolderNodeSearchResult(FolderNodeModel folderNode)
        {
            return new FolderNodeSearchResult(folderNode.Path, folderNode.Name, folderNode.GetFullName(),
                () =>
                {
                    SelectCatalogNode(folderNode);
                });
        }

        private MonthSearchResult CreateMonthSearchResult(CatalogNodeModel calendarNode)
        {
            return new MonthSearchResult(calendarNode.GetFullName(), calendarNode.GetImagesCount(),
                () =>
                {
                    SelectCatalogNode(calendarNode);
                });
        }
    }
}
