/*
 * Search result for a catalog folder: it shows the folder name over its catalog path and runs a
 * caller-supplied navigation when chosen.
 */
using System;
using Common.Infrastructure.Logics.Special;
using static Sydalin.DAM.Core.Enums.SearchType;

namespace Sydalin.DAM.Core.DataModels.Search
{
	public class FolderNodeSearchResult : SearchResult
	{
		private readonly Action _goAction;
		private readonly string _fullFolderPath;

		public FolderNodeSearchResult(string fullFolderPath, string folderName, string folderPathInCatalog, Action goAction) :
			base(FolderNode, folderName, folderPathInCatalog)
		{
			_fullFolderPath = fullFolderPath;
			_goAction = goAction;
		}

		public override RecentSearchDataModel GetDataModel()
		{
			// The full folder path, not the display name, is the Id, so equally named folders stay
			// distinct.
			return new RecentSearchDataModel(Type, _fullFolderPath, Header);
		}

		public override void PerformAction()
		{
			_goAction.Invoke();
			SendAnalyticsAsync(AnalyticsEventsEnum.Search_ByFolderNode);
		}
	}
}
