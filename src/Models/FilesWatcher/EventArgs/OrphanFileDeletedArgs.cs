/*
 * Pairs the catalog image model with the path of its deleted file, stored without checks.
 */
using Sydalin.DAM.Infrastructure;

namespace Sydalin.DAM.Core.Models.FilesWatcher.EventArgs
{
	public class OrphanFileDeletedArgs
	{
		public OrphanFileDeletedArgs(IDAMImageModel imageModel, string path)
		{
			ImageModel = imageModel;
			Path = path;
		}

		public IDAMImageModel ImageModel { get; }
		public string Path { get; }
	}
}
