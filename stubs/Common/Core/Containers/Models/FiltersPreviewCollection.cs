// Stand-in for Common.Core.Containers.Models (outside editor framework): plain stand-in, the editor's filter preview collection (resolved only).
namespace Common.Core.Containers.Models
{
    public class FiltersPreviewCollection
    {
    }
}
