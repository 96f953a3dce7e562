// Stand-in for Common.Infrastructure.DataModels.Export.Enums (outside framework): working replacement, export file formats src/ uses.
namespace Common.Infrastructure.DataModels.Export.Enums
{
    public enum FileFormats
    {
        Jpg
    }
}
