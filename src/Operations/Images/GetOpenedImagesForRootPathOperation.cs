/*
 * Asks the DBContext for the opened images under a root folder path on one volume, and returns
 * that list unchanged.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Images
{
    internal class GetOpenedImagesForRootPathOperation : DBOperation<List<IDBImageWrapper>>
    {
        internal OSPath RootFolderPath { get; }

        /// <summary>
        /// The volume is given by its numeric id here, not by a VolumeModel or volume wrapper as in
        /// the path operations.
        /// </summary>
        internal long VolumeId { get; }

        public GetOpenedImagesForRootPathOperation(OSPath rootFolderPath, long volumeId)
        {
            RootFolderPath = rootFolderPath;
            VolumeId = volumeId;
        }

        public override List<IDBImageWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetOpenedImagesForRootPath(RootFolderPath, VolumeId);
        }
    }
}
