/*
 * Search result for all files whose names contain a pattern; choosing it runs a caller-supplied
 * navigation, and the pattern is kept for recent searches.
 */
using System;
using Common.Infrastructure.Logics.Special;
using static Sydalin.DAM.Core.Enums.SearchType;

namespace Sydalin.DAM.Core.DataModels.Search
{
	public class FileNameSearchResult : SearchResult
	{
		private readonly Action _goAction;
		private readonly string _pattern;
		public int ImagesCount { get; }

		public FileNameSearchResult(string pattern, int foundCount, Action goAction) : 
			base(FileName, string.Format(SearchStrings.AllFilesWithNameText, pattern), string.Format(SearchStrings.ImagesFoundCountText, foundCount))
		{
			_pattern = pattern;
			_goAction = goAction;
			ImagesCount = foundCount;
		}

		public override RecentSearchDataModel GetDataModel()
		{
			// The pattern becomes the Id, so two recent file-name searches compare equal when
			// their patterns match ignoring case.
			return new RecentSearchDataModel(Type, _pattern, Header);
		}

		public override void PerformAction()
		{
			// Analytics are sent only after the navigation action returns.
			_goAction.Invoke();
			SendAnalyticsAsync(AnalyticsEventsEnum.Search_ByFileName);
		}
	}
}
