// Stand-in for Common.Core.Interfaces.History (outside editor framework): plain stand-in, the editor's history step loader and step names the host hands in.
namespace Common.Core.Interfaces.History
{
    public interface IHistoryStateLoader
    {
    }

    public interface IHistoryStepNamesProvider
    {
    }

    public class HistoryStateLoader : IHistoryStateLoader
    {
    }

    public class HistoryStepNamesProvider : IHistoryStepNamesProvider
    {
    }
}
