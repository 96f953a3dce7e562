// Stand-in for Common.Infrastructure.DataModels.Migration (outside framework): plain stand-in, the outcome of a catalog migration; nothing reads it back.
using Common.Infrastructure.Enums.Migration;

namespace Common.Infrastructure.DataModels.Migration
{
    public class MigrationResult
    {
        public MigrationResult(MigrationStatus status, string catalogFilePath = null)
        {
        }
    }
}
