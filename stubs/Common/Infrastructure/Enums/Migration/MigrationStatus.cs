// Stand-in for Common.Infrastructure.Enums.Migration (outside framework): working replacement, the migration outcomes src/ uses.
namespace Common.Infrastructure.Enums.Migration
{
    public enum MigrationStatus
    {
        Success,
        CatalogSelected
    }
}
