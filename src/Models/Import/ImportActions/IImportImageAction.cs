/*
 * Runs an import step on a file into a destination directory and returns a FileInfo.
 */
using System.IO;

namespace Sydalin.DAM.Core.Models.Import.ImportActions
{
    public interface IImportImageAction
    {
        FileInfo Execute(FileInfo sourceFile, DirectoryInfo destinationDirectory);
    }
}
