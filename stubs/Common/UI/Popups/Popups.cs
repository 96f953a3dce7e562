// Stand-in for Common.UI.Popups (outside UI library): plain stand-in, the popup description the host's view shows.
using System.Windows;

namespace Common.UI.Popups
{
    public class PopupInfo
    {
        public double Width { get; set; }

        public double Height { get; set; }

        public Point StartBlurPoint { get; set; }

        public double HorizontalOffset { get; set; }

        public double VerticalOffset { get; set; }

        public bool IsCornerAtTop { get; set; }

        public double CornerHorizontalOffset { get; set; }

        public string UIElementName { get; set; }
    }

    public class SelectActionView
    {
        public PopupInfo PopupInfo { get; set; }
    }
}
