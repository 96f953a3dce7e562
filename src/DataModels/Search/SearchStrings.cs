/*
 * Translated display templates for search results, resolved once when the class is first used, so
 * a later language change leaves them as they were; {0} takes the pattern, count or month.
 */
using Common.Localizer.Helpers;

namespace Sydalin.DAM.Core.DataModels.Search
{
	public static class SearchStrings
	{
		public static readonly string AllFilesWithNameText = TranslatorExtension.Translate("All files with «{0}» in name");
		public static readonly string ImagesFoundCountText = TranslatorExtension.Translate("{0} items were found");
		public static readonly string AllPhotosMadeInMonthText = TranslatorExtension.Translate("All photos made in {0}");
		public static readonly string ResultsFoundCountText = TranslatorExtension.Translate("{0} results");
	}
}
