// Stand-in for Common.Infrastructure.DataModels.Migration (outside framework): working replacement, the outcome of a catalog migration.
using Common.Infrastructure.Enums.Migration;

namespace Common.Infrastructure.DataModels.Migration
{
    public class MigrationResult
    {
        public MigrationResult(MigrationStatus status, string catalogFilePath = null)
        {
            Status = status;
            CatalogFilePath = catalogFilePath;
        }

        public MigrationStatus Status { get; }

        public string CatalogFilePath { get; }
    }
}
