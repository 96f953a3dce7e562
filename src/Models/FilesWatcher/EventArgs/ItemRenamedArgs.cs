/*
 * Holds the folder model together with the old and new names of a renamed item, all stored as
 * given without checks.
 */
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Models.FilesWatcher.EventArgs
{
	internal class ItemRenamedArgs
	{
		public ItemRenamedArgs(FolderNodeModel folderModel, string oldName, string newName)
		{
			FolderModel = folderModel;
			OldName = oldName;
			NewName = newName;
		}

		public FolderNodeModel FolderModel { get; }
		public string OldName { get; }
		public string NewName { get; }
	}
}
