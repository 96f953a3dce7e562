// Stand-in for Common.Infrastructure.Models (outside host program): plain stand-in, a connected phone or tablet; none is ever connected here.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Common.Infrastructure.Models
{
    public interface IDeviceModel
    {
        string ConnectionHash { get; }

        bool IsDeviceConnected { get; }

        event Action DeviceDisconnected;

        event Action<string> FilesReceiveStart;

        event Action<string> FileReceiveStart;

        event Action<string> FileReceived;

        event Action AllFilesReceived;

        event Action FilesReceiveAborted;

        event Action<string> FileSent;

        Task SendFileToDeviceAsync(List<string> filePaths);

        void AbortCurrentTransfer();
    }

    /// <summary>
    /// No device: nothing is sent or received and no event is raised.
    /// </summary>
    public class DeviceModel : IDeviceModel
    {
        public string ConnectionHash => string.Empty;

        public bool IsDeviceConnected => false;

        public event Action DeviceDisconnected;

        public event Action<string> FilesReceiveStart;

        public event Action<string> FileReceiveStart;

        public event Action<string> FileReceived;

        public event Action AllFilesReceived;

        public event Action FilesReceiveAborted;

        public event Action<string> FileSent;

        public Task SendFileToDeviceAsync(List<string> filePaths)
        {
            return Task.CompletedTask;
        }

        public void AbortCurrentTransfer()
        {
        }
    }
}
