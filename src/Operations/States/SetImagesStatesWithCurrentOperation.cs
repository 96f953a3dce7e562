/*
 * Passes a list of SetImageStatesDTO records to the DBContext in one SetImagesStatesWithCurrent
 * call and returns true once it returns.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.States
{
    internal class SetImagesStatesWithCurrentOperation : DBOperation<bool>
    {
        internal List<SetImageStatesDTO> SetImageStatesDTOs { get; }

        public SetImagesStatesWithCurrentOperation(List<SetImageStatesDTO> setImageStatesDTOs)
        {
            SetImageStatesDTOs = setImageStatesDTOs;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetImagesStatesWithCurrent(SetImageStatesDTOs);
            return true;
        }
    }
}
