// Stand-in for Common.Infrastructure.Interfaces.FileSystem (outside framework): plain stand-in, the host's file-system service, which src/ only hands on.
namespace Common.Infrastructure.Interfaces.FileSystem
{
    public interface IFileSystemApi
    {
    }

    public class FileSystemApi : IFileSystemApi
    {
    }
}
