/*
 * Carries the root folder model and the path of a created item, both stored as given, null
 * included.
 */
using System;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Models.FilesWatcher.EventArgs
{
	internal class ItemCreatedArgs
	{
		public ItemCreatedArgs(FolderNodeModel rootFolder, string path)
		{
			RootFolder = rootFolder;
			Path = path;
		}

		public FolderNodeModel RootFolder { get; }
		public string Path { get; }
	}
}
