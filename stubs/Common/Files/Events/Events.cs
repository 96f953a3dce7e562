// Stand-in for the namespace Common.Files.Events (outside framework): plain stand-in, an empty namespace that src/ only imports.
namespace Common.Files.Events
{
}
