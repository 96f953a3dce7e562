/*
 * Sorts imported images into year, month and day folders by capture time. Each date becomes one
 * group, which gets a nested folder under the destination and receives copies or moves of its
 * files; CreateModels then builds the folder nodes.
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
    public class YearMonthDayStructureOrganizer : BaseFolderStructureOrganizer
    {
        internal YearMonthDayStructureOrganizer(IExifLoader exifLoader, IImportImageAction imageAction, INodeManager nodeManager, bool includeSubfolders) : 
            base(exifLoader, imageAction, includeSubfolders, nodeManager)
        {
        }
        
        protected override void OrganizeInFileSystem(IEnumerable<ImageMetadata> sourceImages, DirectoryInfo source, DirectoryInfo destination, FolderNodeModel destinationFolder)
        {
            // Value tuples compare by their items, so all images from the same date fall into one
            // group.
            IEnumerable<ImportFolderDTO> groupedImages = sourceImages
                                                        .GroupBy(GetYearMonthDay)
                                                        .Select(x => CreateImportFolder(destination, x));
            
            CreateModels(destinationFolder, groupedImages, destination);
        }

        private ImportFolderDTO CreateImportFolder(DirectoryInfo destination, IGrouping<(int, int, int), ImageMetadata> imagesData)
        {
            // Example: key (2021, 3, 7) gives destination\2021\03\07; month and day are padded to
            // two digits, and the year is written as is.
            var tempDirectory = destination.CreateSubdirectory(imagesData.Key.Item1.ToString());
            tempDirectory = tempDirectory.CreateSubdirectory(imagesData.Key.Item2.ToString("D2"));
            var directoryInfo = tempDirectory.CreateSubdirectory(imagesData.Key.Item3.ToString("D2"));

            // Lazy: copying or moving happens when the folder's images are enumerated later.
            var images = imagesData.Select(x => this.CreateImageData(x, directoryInfo)).Where(x => x != null);
            
            return new ImportFolderDTO(directoryInfo, images);
        }
        
        /// <summary>
        /// The capture time is stored as written, as Unix seconds read as UTC, so the shot lands
        /// on the day it was taken whatever the machine's time zone.
        /// </summary>
        internal (int, int, int) GetYearMonthDay(ImageMetadata imageMetadata)
        {
            // The offset is zero, so Date is the UTC date; for example, 1615075200 gives (2021, 3,
            // 7). Values outside the range DateTimeOffset supports throw
            // ArgumentOutOfRangeException.
            var dt = DateTimeOffset.FromUnixTimeSeconds(imageMetadata.Attributes.DateTime);
            return (dt.Date.Year, dt.Date.Month, dt.Date.Day);
        }
    }
}
