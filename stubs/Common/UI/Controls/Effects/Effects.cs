// Stand-in for the namespace Common.UI.Controls.Effects (outside framework): plain stand-in, an empty namespace that src/ only imports.
namespace Common.UI.Controls.Effects
{
}
