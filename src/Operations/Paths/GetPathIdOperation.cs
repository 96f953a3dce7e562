/*
 * Looks up the numeric id of a path given relative to a volume, using the same two inputs as
 * AddPathOperation, and returns the long that the DBContext gives back.
 */
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Operations.Paths
{
    internal class GetPathIdOperation : DBOperation<long>
    {
        internal OSPath RelativePath { get; }

        internal VolumeModel Volume { get; }

        public GetPathIdOperation(OSPath relativePath, VolumeModel volume)
        {
            RelativePath = relativePath;
            Volume = volume;
        }

        public override long Execute(DBContext operationManager)
        {
            return operationManager.GetPathId(RelativePath, Volume.DBVolume);
        }
    }
}
