// Stand-in for the namespace Sydalin.DAM.Infrastructure.DataModels.NodeDataModels (outside DAM framework): plain stand-in, an empty namespace that src/ only imports.
namespace Sydalin.DAM.Infrastructure.DataModels.NodeDataModels
{
}
