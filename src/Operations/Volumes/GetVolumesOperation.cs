/*
 * Reads the volumes stored in the database through the DBContext and returns that list.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Volumes
{
    internal class GetVolumesOperation : DBOperation<List<DBVolumeWrapper>>
    {
        public override List<DBVolumeWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetVolumesFromDB();
        }
    }
}
