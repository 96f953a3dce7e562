// Stand-in for Common.Loggers (outside framework): imported by FolderNodeModel, no type of it is used.
namespace Common.Loggers
{
}
