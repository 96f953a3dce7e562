/*
 * Search result for photos made in a given month, labelled with that month and its result count,
 * which runs a caller-supplied navigation when chosen.
 */
using System;
using Common.Infrastructure.Logics.Special;
using Common.Localizer;
using static Sydalin.DAM.Core.Enums.SearchType;

namespace Sydalin.DAM.Core.DataModels.Search
{
	public class MonthSearchResult : SearchResult
	{
		private readonly Action _goAction;
		private string _month;

		public MonthSearchResult(string month, int foundCount, Action goAction) : 
			base(Month, string.Format(SearchStrings.AllPhotosMadeInMonthText, month), string.Format(SearchStrings.ResultsFoundCountText, foundCount))
		{
			_month = month;
			_goAction = goAction;
		}

		public override RecentSearchDataModel GetDataModel()
		{
			// The month string must be in "MMM yyyy" form for the translator's current culture, or
			// ParseExact throws. The parsed value is midnight on the month's first day, so its OLE
			// Automation date is a whole number and the Id has no decimal part.
			var date = DateTime.ParseExact(_month, "MMM yyyy", Translator.Instance.GetCurrentCulture());
			double dateDouble = date.ToOADate();
			return new RecentSearchDataModel(Type, dateDouble.ToString(), Header);
		}

		public override void PerformAction()
		{
			_goAction.Invoke();
			SendAnalyticsAsync(AnalyticsEventsEnum.Search_ByMonth);
		}
	}
}
