/*
 * Adds a path record from a path relative to a volume, passing the VolumeModel's volume wrapper,
 * and returns the path wrapper that the DBContext gives back.
 */
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.Operations.Paths
{
    internal class AddPathOperation : DBOperation<DBPathWrapper>
    {
        internal OSPath RelativePath { get; }

        internal VolumeModel Volume { get; }

        public AddPathOperation(OSPath relativePath, VolumeModel volume)
        {
            RelativePath = relativePath;
            Volume = volume;
        }

        public override DBPathWrapper Execute(DBContext operationManager)
        {
            return operationManager.AddPath(RelativePath, Volume.DBVolume);
        }
    }
}
