/*
 * Copies the file; CopyTo throws if the target exists, and the base then returns null.
 */
using System.IO;

namespace Sydalin.DAM.Core.Models.Import.ImportActions
{
    public class CopyImageAction : BaseImportImageAction
    {
        protected override FileInfo Execute(FileInfo sourceFile, string destinationFilePath)
        {
            return sourceFile.CopyTo(destinationFilePath);
        }
    }
}
