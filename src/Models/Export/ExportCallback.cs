/*
 * Keeps the folder watcher from reacting while an export writes its file, then adds the finished
 * file to the catalog. When an export starts, the target path and two sibling names derived from
 * it are locked in the ignore-paths provider. When it finishes, the file goes to the import
 * manager in the background and the same paths are unlocked. A flag on the instance makes later
 * files join the import started by the first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Storages;
using Sydalin.DAM.Core.Managers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Models.Export
{
	public class ExportCallback : IExportCallback
	{
		private readonly IIgnorePathsProvider _fileSystemManager;
		private readonly DAMStorage _storage;
		private readonly ImportManager _importManager;
		
		/// <summary>
		/// Replaced rather than merged at each start; the next finish unlocks exactly this list.
		/// </summary>
		private IEnumerable<string> _lockedPaths;
		/// <summary>
		/// Set once an import has started and never reset, so every later file from this instance
		/// joins that import.
		/// </summary>
		private bool _isImportStarted;

		internal ExportCallback(DAMStorage storage, IIgnorePathsProvider ignorePathsProvider, ImportManager importManager)
		{
			_fileSystemManager = ignorePathsProvider.OrThrowIfNull(nameof(ignorePathsProvider));
			_storage = storage.OrThrowIfNull(nameof(storage));
			_importManager = importManager.OrThrowIfNull(nameof(importManager));
			_lockedPaths = Enumerable.Empty<string>();
		}

		/// <summary>
		/// Event handler
		/// </summary>
		/// <param name="exportingImagePath">path to the image file being exported</param>
		public void OnExportStarted(string exportingImagePath)
		{
			LockPathsForFolderWatcher(exportingImagePath);
		}

		/// <summary>
		/// Event handler
		/// </summary>
		/// <param name="exportedImagePath">path to the exported image file</param>
		public void OnExportFinished(string exportedImagePath)
		{
			// The add is not awaited, so the paths are unlocked as soon as it has begun, possibly
			// before the import is done.
			AddExportedImagesToFolderAsync(exportedImagePath).DontAwait();
			UnlockPathsForFolderWatcher();
		}

		private async Task AddExportedImagesToFolderAsync(string exportedFilePath)
		{
			if (!string.IsNullOrEmpty(exportedFilePath))
			{
				string directoryPath = Path.GetDirectoryName(exportedFilePath);
				// Only a folder already referenced under the root receives the file; an export to
				// any other directory is not imported.
				FolderNodeModel folderModel = SearchModelHelper.GetExistingRefFolder(_storage.RootFolder, directoryPath);
				if (folderModel != null)
				{
					// The files of one export are one import: the first file added starts it, the others join it.
					if (await _importManager.AddImagesToFolderAsync(folderModel, new FileInfo(exportedFilePath), !_isImportStarted).ConfigureAwait(false))
					{
						_isImportStarted = true;
					}
				}
			}
		}

		private void UnlockPathsForFolderWatcher()
		{
			_fileSystemManager.UnlockPaths(_lockedPaths);
		}

		private void LockPathsForFolderWatcher(string filePath)
		{
			_lockedPaths = GetExportingImages(filePath);
			_fileSystemManager.LockPaths(_lockedPaths);
		}
		
		private IEnumerable<string> GetExportingImages(string exportedFilePath)
		{
			if (string.IsNullOrEmpty(exportedFilePath))
			{
				return Enumerable.Empty<string>();
			}

			// For out/a.jpg the list holds that path plus out/a.jpg_original and
			// out/a.jpg_exiftool_tmp.
			string originalPath = exportedFilePath + "_original";
			string temporaryPath = exportedFilePath + "_exiftool_tmp";

			return new List<string>
			{
				exportedFilePath,
				originalPath,
				temporaryPath
			};
		}
	}
}
