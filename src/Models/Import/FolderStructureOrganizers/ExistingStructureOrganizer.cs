/*
 * Mirrors the source's folder layout under the destination. Images are grouped by their own
 * directory, and each directory's chain up to the source is recreated under the destination. The
 * group's files are copied or moved there before CreateModels builds the nodes.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.Comparers;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Import.DataModels;
using Sydalin.DAM.Core.Models.Import.ImportActions;
using Sydalin.DAM.Core.Models.Nodes;
using DBCoreWinWrapper;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DirectoryInfoExtensions = Common.Core.Extensions.FileSystemInfoExtensions;

namespace Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers
{
    public class ExistingStructureOrganizer : BaseFolderStructureOrganizer
    {
        public ExistingStructureOrganizer(IExifLoader exifLoader, IImportImageAction imageAction, INodeManager nodeManager, bool includeSubfolders) : 
            base(exifLoader, imageAction, includeSubfolders, nodeManager)
        {
        }

        protected override void OrganizeInFileSystem(IEnumerable<ImageMetadata> sourceImages, DirectoryInfo source, DirectoryInfo destination, FolderNodeModel destinationFolder)
        {
            IEnumerable<ImportFolderDTO> groupedImages = sourceImages
                                                         .GroupBy(x => x.FileInfo.Directory, DirsComparer)
                                                         .Select(x => CreateImportFolder(source, destination, x));
            
            CreateModels(destinationFolder, groupedImages, destination);
        }

        /// <summary>
        /// Example: with source C:\Photos, a group in C:\Photos\2020\Trip and destination D:\Lib,
        /// the stack holds Photos, 2020 and Trip, giving D:\Lib\Photos\2020\Trip.
        /// </summary>
        private ImportFolderDTO CreateImportFolder(DirectoryInfo source, DirectoryInfo destination, IGrouping<DirectoryInfo, ImageMetadata> grouping)
        {
            var tempStack = new Stack<DirectoryInfo>();
            
            var prevDirInfo = grouping.Key;
            tempStack.Push(prevDirInfo);

            // The source folder itself is pushed too, so its name becomes the top level under the
            // destination. If the source is never met, climbing stops at the top of the path.
            while (!DirectoryInfoExtensions.FullPathEqualTo(prevDirInfo, source))
            {
                if (prevDirInfo?.Parent == null)
                {
                    break;
                }
                
                prevDirInfo = prevDirInfo.Parent;
                tempStack.Push(prevDirInfo);
            }

            DirectoryInfo newDirectory = destination;
            while (tempStack.HasItems())
            {
                var dir = tempStack.Pop();
                // CreateSubdirectory creates any missing level and returns existing ones, so
                // groups sharing ancestors reuse the same folders.
                newDirectory = newDirectory.CreateSubdirectory(dir.Name);
            }
            
            // Lazy: files are copied or moved only when the returned folder's images are
            // enumerated.
            var imagesData = grouping.Select(x => this.CreateImageData(x, newDirectory)).Where(x => x != null);
            return new ImportFolderDTO(newDirectory, imagesData);
        }
    }
}
