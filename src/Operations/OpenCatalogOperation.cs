/*
 * Opens a catalog file and its preview catalog through the DBContext, then runs the restart
 * callback before returning the open result.
 */
using System;
using Sydalin.DAM.Core.DataModels;

namespace Sydalin.DAM.Core.Operations
{
    /// <summary>
    /// Switches to another catalog, then restarts the worker queue through the callback DBManager
    /// passes in.
    /// </summary>
    internal class OpenCatalogOperation : DBOperation<OpenCatalogResult>
    {
        internal string CatalogFilePath { get; }

        internal string PreviewCatalogFilePath { get; }

        internal Action RestartQueueProcessing { get; }

        public OpenCatalogOperation(string catalogFilePath, string previewCatalogFilePath, Action restartQueueProcessing)
        {
            CatalogFilePath = catalogFilePath;
            PreviewCatalogFilePath = previewCatalogFilePath;
            RestartQueueProcessing = restartQueueProcessing;
        }

        public override OpenCatalogResult Execute(DBContext operationManager)
        {
            // This call omits initialCatalogLoad, unlike OpenInitialCatalogOperation.
            var result = operationManager.OpenCatalog(CatalogFilePath, PreviewCatalogFilePath);
            // Runs only after OpenCatalog returns without throwing, so an exception skips the
            // restart. The result is held in a local so the callback can run first.
            RestartQueueProcessing();
            return result;
        }
    }
}
