// Stand-in for Common.Core.VolumeLetterSerialNumberLink (outside editor framework): working replacement, a mounted root and its volume serial number.
using Common.Infrastructure.Common.Collections.Interfaces;

namespace Common.Core
{
    /// <summary>Links a volume root ("C:\", "/media/usb") with its serial number; keyed by both.</summary>
    public class VolumeLetterSerialNumberLink : IDoubleKey<string, string>
    {
        public string VolumeLetter { get; set; }

        public string VolumeSerialNumber { get; set; }

        /// <summary>True when another mounted root reports the same serial number.</summary>
        public bool IsDuplicatedVolumeInfo { get; set; }

        public (string, string) Key { get; set; }
    }
}
