/*
 * Removes a ref folder through the DBContext, handing it the image list given at construction.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Folders
{
    internal class RemoveFolderOperation : DBOperation<bool>
    {
        internal DBRefFolderWrapper RefFolder { get; }

        internal List<IDBImageWrapper> Images { get; }

        public RemoveFolderOperation(DBRefFolderWrapper refFolder, List<IDBImageWrapper> images)
        {
            RefFolder = refFolder;
            Images = images;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.RemoveFolder(RefFolder, Images);
            // This is a constant true, so a failure can only surface as an exception from
            // RemoveFolder.
            return true;
        }
    }
}
