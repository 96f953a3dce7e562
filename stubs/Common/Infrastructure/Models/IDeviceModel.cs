// Stand-in for Common.Infrastructure.Models (outside host program): plain stand-in, the contract of a connected phone or tablet.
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
}
