/*
 * Base class for entries in the search results list. Each entry holds its type, header and
 * description, runs its own action, converts itself to a recent-search record, and reports
 * analytics tagged by whether it was shown as a recent search.
 */
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Sydalin.DAM.Core.Enums;

namespace Sydalin.DAM.Core.DataModels.Search
{
	public abstract class SearchResult
	{
		public SearchType Type { get; }
		public string Header { get; }
		public string Description { get; }
		public bool IsRecentResult { get; private set; }

		protected SearchResult(SearchType type, string header, string description = null)
		{
			Type = type;
			// A null header or description becomes an empty string.
			Header = header ?? string.Empty;
			Description = description ?? string.Empty;
		}

		public void SetIsRecentResult(bool isRecentResult)
		{
			IsRecentResult = isRecentResult;
		}

		public abstract void PerformAction();

		public abstract RecentSearchDataModel GetDataModel();

		protected void SendAnalyticsAsync(AnalyticsEventsEnum analyticsEvent)
		{
			// The source label depends on IsRecentResult, so SetIsRecentResult must run before
			// PerformAction for a recent entry to be reported as one.
			Analytics.SendAsync(analyticsEvent, IsRecentResult ? "Recent Searches" : "Search", "");
		}
	}
}
