/*
 * Carries the root folder model and the path of a deleted item, stored without checks.
 */
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Models.FilesWatcher.EventArgs
{
	internal class ItemDeletedArgs
	{
		public ItemDeletedArgs(FolderNodeModel rootFolder, string path)
		{
			RootFolder = rootFolder;
			Path = path;
		}

		public FolderNodeModel RootFolder { get; }
		public string Path { get; }
	}
}
