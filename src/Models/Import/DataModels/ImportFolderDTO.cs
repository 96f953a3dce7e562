/*
 * Pairs a destination directory with the image metadata bound for it, as handed from an
 * organizer's grouping step to CreateModels.
 */
using DBCoreWinWrapper;
using System.Collections.Generic;
using System.IO;

namespace Sydalin.DAM.Core.Models.Import.DataModels
{
    public class ImportFolderDTO
    {
        public DirectoryInfo DirectoryInfo { get; }
        public IEnumerable<ImageMetadata> ImagesData { get; }
        
        public ImportFolderDTO(DirectoryInfo folder, IEnumerable<ImageMetadata> imagesMetadata)
        {
            DirectoryInfo = folder;
            ImagesData = imagesMetadata;
        }
    }
}
