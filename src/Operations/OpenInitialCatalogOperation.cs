/*
 * Opens the first catalog with initialCatalogLoad set to true. Unlike OpenCatalogOperation it
 * takes no callback and runs nothing afterwards, and it returns the open result as is.
 */
using Sydalin.DAM.Core.DataModels;

namespace Sydalin.DAM.Core.Operations
{
    internal class OpenInitialCatalogOperation : DBOperation<OpenCatalogResult>
    {
        internal string CatalogFilePath { get; }

        internal string PreviewCatalogFilePath { get; }

        public OpenInitialCatalogOperation(string catalogFilePath, string previewCatalogFilePath)
        {
            CatalogFilePath = catalogFilePath;
            PreviewCatalogFilePath = previewCatalogFilePath;
        }

        public override OpenCatalogResult Execute(DBContext operationManager)
        {
            return operationManager.OpenCatalog(CatalogFilePath, PreviewCatalogFilePath, initialCatalogLoad: true);
        }
    }
}
