// Stand-in for the namespace Common.Files.Extensions (outside framework): plain stand-in, an empty namespace that src/ only imports.
namespace Common.Files.Extensions
{
}
