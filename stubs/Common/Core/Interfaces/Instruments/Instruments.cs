// Stand-in for Common.Core.Interfaces.Instruments (outside editor framework): plain stand-in, tool panel expanders of the editor.
namespace Common.Core.Interfaces.Instruments
{
    public interface IInstrumentCollapser
    {
    }

    public interface IInstrumentExpander
    {
    }
}
