/*
 * Creates many image states in a single DBContext call from a list of state data. It returns the
 * list of created wrappers that the context gives back.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.States
{
    internal class CreateImageStatesOperation : DBOperation<List<IDBImageStateWrapper>>
    {
        internal List<IDBImageStateData> StatesData { get; }

        public CreateImageStatesOperation(List<IDBImageStateData> statesData)
        {
            StatesData = statesData;
        }

        public override List<IDBImageStateWrapper> Execute(DBContext operationManager)
        {
            return operationManager.CreateImageStates(StatesData);
        }
    }
}
