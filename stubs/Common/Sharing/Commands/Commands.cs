// Stand-in for the namespace Common.Sharing.Commands (outside framework): plain stand-in, an empty namespace that src/ only imports.
namespace Common.Sharing.Commands
{
}
