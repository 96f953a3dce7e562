/*
 * Watcher fixed to the DeleteRename flag, so only the handlers for the bits in that value are
 * attached. The given filter narrows which names in the tree it reports.
 */
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.Models.FilesWatcher.Watchers
{
	internal class SingleFileWatcher : DirectoryWatcher
	{
		internal SingleFileWatcher(string pathToDirectory, string filter, FolderWatcherContext context, IIgnorePathsProvider ignorePathsProvider)
			: base(pathToDirectory, filter, WatcherActionEnum.DeleteRename, context, ignorePathsProvider)
		{
		}
	}
}
