/*
 * Runs the DBContext's normalization for the table kind chosen by NormalizeTableType. Execute
 * returns true whenever NormalizeTable does not throw.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Normalize
{
    internal class NormalizeTableOperation : DBOperation<bool>
    {
        internal NormalizeTableType TableType { get; }

        public NormalizeTableOperation(NormalizeTableType tableType)
        {
            TableType = tableType;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.NormalizeTable(TableType);
            return true;
        }
    }
}
