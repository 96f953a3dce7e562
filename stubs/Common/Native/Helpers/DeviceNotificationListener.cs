// Stand-in for Common.Native.Helpers (outside native helpers): plain stand-in, no device notifications are received, so VolumeChanged is never raised.
using System;
using Common.Native.Helpers.Enums;

namespace Common.Native.Helpers
{
    public class DeviceNotificationListener
    {
        /// <summary>
        /// The change and the root name of the volume, e.g. "D:".
        /// </summary>
        public event Action<VolumeChangedEnum, string> VolumeChanged;
    }
}
