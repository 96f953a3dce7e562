// Stand-in for the Common.Infrastructure namespaces that src/ only imports (outside framework): plain stand-in, empty namespaces.
namespace Common.Infrastructure.Common.Enum
{
}

namespace Common.Infrastructure.Common.Errors
{
}

namespace Common.Infrastructure.Common.Models
{
}

namespace Common.Infrastructure.Data.DataRows
{
}

namespace Common.Infrastructure.Enums.Events
{
}

namespace Common.Infrastructure.Exceptions
{
}

namespace Common.Infrastructure.Images
{
}

namespace Common.Infrastructure.Interfaces.Instruments
{
}

namespace Common.Infrastructure.Interfaces.View
{
}

namespace Common.Infrastructure.Logics.Tasks
{
}

namespace Common.Infrastructure.Mediators.CommandManagers
{
}

namespace Common.Infrastructure.Settings
{
}

namespace Common.Infrastructure.Threading
{
}

namespace Common.Infrastructure.Utility
{
}
