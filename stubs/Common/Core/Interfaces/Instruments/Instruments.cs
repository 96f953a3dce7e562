// Stand-in for Common.Core.Interfaces.Instruments (outside editor framework): plain stand-in, an empty namespace (its types were used only by the left-out ToolsMediatorCommandManager.cs).
namespace Common.Core.Interfaces.Instruments
{
}
