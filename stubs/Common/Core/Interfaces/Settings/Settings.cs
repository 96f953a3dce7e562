// Stand-in for Common.Core.Interfaces.Settings (outside editor framework): plain stand-in, processing settings of the editor.
namespace Common.Core.Interfaces.Settings
{
    public interface IProcessingSettings
    {
    }

    public class ProcessingSettings : IProcessingSettings
    {
    }
}
