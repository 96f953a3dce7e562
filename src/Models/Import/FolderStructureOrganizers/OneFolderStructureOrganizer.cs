using Common.Core.Interfaces;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Import.DataModels;
using Sydalin.DAM.Core.Models.Import.ImportActions;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Infrastructure.Enums;
using DBCoreWinWrapper;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers
{
    /// <summary>
    /// Places every image directly into the destination folder and creates no subfolders.
    /// </summary>
    public class OneFolderStructureOrganizer : BaseFolderStructureOrganizer
    {
        public OneFolderStructureOrganizer(IExifLoader exifLoader, IImportImageAction imageAction, INodeManager nodeManager, bool includeSubfolders) : 
            base(exifLoader, imageAction, includeSubfolders, nodeManager)
        {
        }
        
        protected override void OrganizeInFileSystem(IEnumerable<ImageMetadata> sourceImages, DirectoryInfo source, DirectoryInfo destination, FolderNodeModel destinationFolder)
        {
            // Lazy: files are copied or moved only while AddImagesToFolder enumerates them. A null
            // result (the file is already there, or failed) is dropped, as in the other organizers.
            IEnumerable<ImageMetadata> imageMetadatas = sourceImages.Select(x => this.CreateImageData(x, destination)).Where(x => x != null);
            
            NodeManager.ImportManager.AddImagesToFolder(destinationFolder, imageMetadatas, ProgressReporter, Token);
        }
    }
}
