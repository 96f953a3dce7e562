// Stand-in for the namespace Common.UI.Popups.Enums (outside framework): plain stand-in, an empty namespace that src/ only imports.
namespace Common.UI.Popups.Enums
{
}
