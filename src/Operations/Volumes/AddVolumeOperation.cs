/*
 * Registers a volume from a guid and an info string through the DBContext, and returns the volume
 * wrapper that the context gives back.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Volumes
{
    internal class AddVolumeOperation : DBOperation<DBVolumeWrapper>
    {
        internal string Guid { get; }

        internal string Info { get; }

        public AddVolumeOperation(string guid, string info)
        {
            Guid = guid;
            Info = info;
        }

        public override DBVolumeWrapper Execute(DBContext operationManager)
        {
            return operationManager.AddVolume(Guid, Info);
        }
    }
}
