// Stand-in for Common.Native.Models.MonitorInfo (outside native helpers): plain stand-in, no monitor profile is read, so the monitor reports none and the default sRGB profile applies.
using System.Windows.Media;

namespace Common.Native.Models
{
    public static class MonitorInfo
    {
        public static string ColorProfile => null;

        public static string DefaultColorProfile => "sRGB";

        public static ColorContext ColorContext => null;

        public static string MiplColorProfile => ColorProfile ?? DefaultColorProfile;
    }
}
