/*
 * Sorts imported images into year and month folders by capture time. Each year and month pair
 * becomes one group, which gets a two-level folder under the destination and receives copies or
 * moves of its files; CreateModels then builds the folder nodes.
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
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DirectoryInfoExtensions = Common.Core.Extensions.FileSystemInfoExtensions;

namespace Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers
{
    public class YearMonthStructureOrganizer : BaseFolderStructureOrganizer
    {
        internal YearMonthStructureOrganizer(IExifLoader exifLoader, IImportImageAction imageAction, INodeManager nodeManager, bool includeSubfolders) : 
            base(exifLoader, imageAction, includeSubfolders, nodeManager)
        {
        }
        
        protected override void OrganizeInFileSystem(IEnumerable<ImageMetadata> sourceImages, DirectoryInfo source, DirectoryInfo destination, FolderNodeModel destinationFolder)
        {
            IEnumerable<ImportFolderDTO> groupedImages = sourceImages
                                                        .GroupBy(GetYearMonth)
                                                        .Select(x => CreateImportFolder(x, destination));
            
            CreateModels(destinationFolder, groupedImages, destination);
        }

        private ImportFolderDTO CreateImportFolder(IGrouping<(int, int), ImageMetadata> imagesData, DirectoryInfo destination)
        {
            // D2 only pads to at least two digits, so a year such as 2021 stays "2021". Key (2021,
            // 3) gives destination\2021\03.
            var tempDirectory = destination.CreateSubdirectory(imagesData.Key.Item1.ToString("D2"));
            var directoryInfo = tempDirectory.CreateSubdirectory(imagesData.Key.Item2.ToString("D2"));
            
            // Lazy: files move or copy only when the images are enumerated later.
            var images = imagesData.Select(x => this.CreateImageData(x, directoryInfo)).Where(x => x != null);
            
            return new ImportFolderDTO(directoryInfo, images);
        }
        
        /// <summary>
        /// The capture time is stored as written, as Unix seconds read as UTC, so the month is the
        /// one the shot was taken in.
        /// </summary>
        internal static (int, int) GetYearMonth(ImageMetadata x)
        {
            // Read at offset zero, so the month is the UTC month; for example, 1614556799 is
            // 2021-02-28 23:59:59 UTC and gives (2021, 2). Out-of-range values throw
            // ArgumentOutOfRangeException.
            var dt = DateTimeOffset.FromUnixTimeSeconds(x.Attributes.DateTime);
            return (dt.Date.Year, dt.Date.Month);
        }
    }
}
