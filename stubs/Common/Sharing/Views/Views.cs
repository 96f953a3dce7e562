// Stand-in for the namespace Common.Sharing.Views (outside framework): plain stand-in, an empty namespace that src/ only imports.
namespace Common.Sharing.Views
{
}
