/*
 * Adds a batch of images in one DBContext call. It passes the whole args list with a single ref
 * folder and path wrapper given once for the batch, and returns the list of image wrappers that
 * AddImages gives back.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Images
{
    internal class AddImagesOperation : DBOperation<List<IDBImageWrapper>>
    {
        internal List<AddNewImageArgs> Args { get; }

        internal DBRefFolderWrapper RefFolder { get; }

        internal DBPathWrapper DbPath { get; }

        public AddImagesOperation(List<AddNewImageArgs> args, DBRefFolderWrapper refFolder, DBPathWrapper dbPath)
        {
            Args = args;
            RefFolder = refFolder;
            DbPath = dbPath;
        }

        public override List<IDBImageWrapper> Execute(DBContext operationManager)
        {
            return operationManager.AddImages(Args, RefFolder, DbPath);
        }
    }
}
