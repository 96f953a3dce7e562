// Stand-in for Sydalin.DAM.Infrastructure.Common (outside DAM framework): working replacement, colour marks as WPF brushes.
using System.Windows.Media;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Infrastructure.Common
{
    public static class ImageColorConverter
    {
        public static SolidColorBrush ConvertColorTypeToBrush(ImageColorType colorType)
        {
            switch (colorType)
            {
                case ImageColorType.Red:
                    return new SolidColorBrush(Colors.Red);
                case ImageColorType.Yellow:
                    return new SolidColorBrush(Colors.Yellow);
                case ImageColorType.Green:
                    return new SolidColorBrush(Colors.Green);
                case ImageColorType.Blue:
                    return new SolidColorBrush(Colors.Blue);
                case ImageColorType.Purple:
                    return new SolidColorBrush(Colors.Purple);
                default:
                    return new SolidColorBrush(Colors.Transparent);
            }
        }
    }
}
