/*
 * Pairs a catalog image model with the old and new names of its renamed file, all stored as given
 * without checks.
 */
using Sydalin.DAM.Infrastructure;

namespace Sydalin.DAM.Core.Models.FilesWatcher.EventArgs
{
	internal class OrphanFileRenamedArgs
	{
		public OrphanFileRenamedArgs(IDAMImageModel imageModel, string oldName, string newName)
		{
			ImageModel = imageModel;
			OldName = oldName;
			NewName = newName;
		}

		public IDAMImageModel ImageModel { get; }
		public string OldName { get; }
		public string NewName { get; }
	}
}
