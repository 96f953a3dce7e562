/*
 * Shared placement step for import actions. It builds the destination path from the source file
 * name, handles a clash by comparing lengths and leaves the transfer itself to a subclass. Any
 * exception is logged and gives a null result.
 */
using System.IO;
using Common.Core.Helpers;
using Common.Infrastructure.Logics.Loggers;

namespace Sydalin.DAM.Core.Models.Import.ImportActions
{
    public abstract class BaseImportImageAction : IImportImageAction
    {
        public FileInfo Execute(FileInfo sourceFile, DirectoryInfo destinationDirectory)
        {
            try
            {
                var destinationFilePath = Path.Combine(destinationDirectory.FullName, sourceFile.Name);
                var destinationFileInfo = new FileInfo(destinationFilePath);

                if (sourceFile.Name.Equals(destinationFileInfo.Name, System.StringComparison.OrdinalIgnoreCase))
                {
                    // Differing lengths move the target to the next free file name. Equal lengths
                    // skip the transfer and fall through to return null.
                    var result = FileOperationsHelper.AreFileLengthEqual(sourceFile, destinationFileInfo);
                    if (!result)
                    {
                        // modify destination path to avoid file overwriting
                        var availableFilePath = FileOperationsHelper.NextAvailableFilePath(destinationFilePath);
                        return Execute(sourceFile, availableFilePath);
                    }
                }
                else
                {
                    return Execute(sourceFile, destinationFilePath);
                }
            }
            catch (System.Exception ex)
            {
                Log.Warning(ex);
            }

            return null;
        }

        protected abstract FileInfo Execute(FileInfo sourceFile, string destinationFilePath);
    }
}
