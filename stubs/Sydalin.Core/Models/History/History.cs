// Stand-in for the namespace Sydalin.Core.Models.History (outside editor): plain stand-in, an empty namespace that src/ only imports.
namespace Sydalin.Core.Models.History
{
}
