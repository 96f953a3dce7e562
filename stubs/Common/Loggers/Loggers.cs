// Stand-in for Common.Loggers (outside framework): plain stand-in, an empty namespace FolderNodeModel imports; no type of it is used.
namespace Common.Loggers
{
}
