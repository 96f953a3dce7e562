/*
 * Returns the list from the DBContext's GetAllImages call unchanged, with no filtering of its own.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Images
{
    internal class GetAllImages : DBOperation<List<IDBImageWrapper>>
    {
        public override List<IDBImageWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetAllImages();
        }
    }
}
