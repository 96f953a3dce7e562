/*
 * Moves the file; MoveTo repoints the same FileInfo at the new path, so returning it describes the
 * moved file.
 */
using System.IO;

namespace Sydalin.DAM.Core.Models.Import.ImportActions
{
    public class MoveImageAction : BaseImportImageAction
    {
        protected override FileInfo Execute(FileInfo sourceFile, string destinationFilePath)
        {
            sourceFile.MoveTo(destinationFilePath);
            return sourceFile;
        }
    }
}
