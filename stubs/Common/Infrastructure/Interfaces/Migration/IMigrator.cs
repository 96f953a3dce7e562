// Stand-in for Common.Infrastructure.Interfaces.Migration (outside framework): working replacement, the migrator contract.
using System.Threading.Tasks;
using Common.Infrastructure.DataModels.Migration;

namespace Common.Infrastructure.Interfaces.Migration
{
    public interface IMigrator
    {
    }
}
