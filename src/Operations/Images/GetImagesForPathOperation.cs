/*
 * Returns the image wrappers that the DBContext lists for one path wrapper. GetImagesOperation
 * queries by ref folder instead.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Images
{
    internal class GetImagesForPathOperation : DBOperation<List<IDBImageWrapper>>
    {
        internal DBPathWrapper Path { get; }

        public GetImagesForPathOperation(DBPathWrapper path)
        {
            Path = path;
        }

        public override List<IDBImageWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetImagesForPath(Path);
        }
    }
}
