/*
 * Passes a catalog path to the DBContext's SetVersion and returns the bool that call gives back as
 * the operation's result.
 */
namespace Sydalin.DAM.Core.Operations
{
    internal class SetDBMajorVersionOperation : DBOperation<bool>
    {
        internal string CatalogPath { get; }

        public SetDBMajorVersionOperation(string catalogPath)
        {
            CatalogPath = catalogPath;
        }

        public override bool Execute(DBContext operationManager)
        {
            return operationManager.SetVersion(CatalogPath);
        }
    }
}
