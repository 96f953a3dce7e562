// Stand-in for Common.Infrastructure.Interfaces.Migration (outside framework): working replacement, the migrator contract.

namespace Common.Infrastructure.Interfaces.Migration
{
    public interface IMigrator
    {
        void MigrateSettings();
    }
}
