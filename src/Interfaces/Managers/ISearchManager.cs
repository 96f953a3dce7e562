/*
 * Searches by a text pattern, file name, folder name or month, optionally within a catalog node,
 * and keeps recent searches by validating saved ones, reporting those removed, saving results and
 * returning the last ones. It also exposes the selected node and the all-photos nodes used for
 * search and sort.
 */
using System.Collections.Generic;
using Sydalin.DAM.Core.DataModels.Search;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Interfaces.Managers
{
    public interface ISearchManager
    {
        CatalogNodeModel CurrentSelectedNode { get; }

        CatalogNodeModel RootFolder { get; } //representing all photos node for search and sort
        AllPhotosNodeModel AllPhotosNodeModel { get; } //representing all photos node for search and sort

        /// <summary>
        /// Besides the results, a suggested query comes back through the out parameter; the node
        /// argument defaults to null.
        /// </summary>
        List<SearchResult> RequestSearch(string pattern, out string querySuggestion, CatalogNodeModel node = null);
        IEnumerable<FileNameSearchResult> SearchByFileName(string pattern, CatalogNodeModel node = null);
        IEnumerable<FolderNodeSearchResult> SearchByFolderName(string pattern, CatalogNodeModel node = null);
        IEnumerable<MonthSearchResult> SearchByMonth(string pattern, out string querySuggestion);

        /// <summary>
        /// Entries dropped during validation are handed back through removedDataModels, so callers
        /// can clear them from stored searches.
        /// </summary>
        IEnumerable<SearchResult> GetValidatedSearchResults(IEnumerable<RecentSearchDataModel> recentSearchResults, out List<RecentSearchDataModel> removedDataModels);

        void SaveSearchResults(IEnumerable<RecentSearchDataModel> searchResults);

        IEnumerable<RecentSearchDataModel> GetLastSearchResults();
    }
}
