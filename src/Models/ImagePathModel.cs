/*
 * Builds an image's file and folder paths by joining its folder model's full path with the file
 * name from a database image record.
 */
using System.IO;
using Common.Infrastructure.Extensions;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Models
{
    public class ImagePathModel
    {
        private readonly IDBImageWrapper _dbImage;

        /// <summary>
        /// Internally settable, and the path properties read it on each call, so they follow a
        /// replaced folder.
        /// </summary>
        internal FolderPathModel FolderPathModel { get; set; }

        /// <summary>
        /// Empty when there is no file name, so PathToFile then equals the folder path.
        /// </summary>
        public string FileName => _dbImage?.FileName ?? string.Empty;

        public string PathToFile => Path.Combine(FolderPathModel.FullPath, FileName);

        public string PathToContainingFolder => FolderPathModel.FullPath;

        public bool IsAccessible => FolderPathModel.IsAccessible;

        internal ImagePathModel(FolderPathModel folderPathModel, IDBImageWrapper image)
        {
            FolderPathModel = folderPathModel.OrThrowIfNull(nameof(folderPathModel));
            _dbImage = image.OrThrowIfNull(nameof(image));
        }
    }
}
