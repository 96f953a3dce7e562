/*
 * Queries the DBContext for the images of one ref folder and returns its list. The folder wrapper
 * is stored at construction and read only in Execute.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Images
{
    internal class GetImagesOperation : DBOperation<List<IDBImageWrapper>>
    {
        internal DBRefFolderWrapper ParentFolder { get; }

        public GetImagesOperation(DBRefFolderWrapper parentFolder)
        {
            ParentFolder = parentFolder;
        }

        public override List<IDBImageWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetImages(ParentFolder);
        }
    }
}
