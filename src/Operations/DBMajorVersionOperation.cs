/*
 * Reads the major database version of the catalog at the given path and returns it from the
 * DBContext unchanged.
 */
namespace Sydalin.DAM.Core.Operations
{
    internal class DBMajorVersionOperation : DBOperation<int>
    {
        internal string CatalogPath { get; }

        public DBMajorVersionOperation(string catalogPath)
        {
            CatalogPath = catalogPath;
        }

        public override int Execute(DBContext operationManager)
        {
            return operationManager.DBMajorVersion(CatalogPath);
        }
    }
}
