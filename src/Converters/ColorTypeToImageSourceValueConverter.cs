/*
 * Converts an ImageColorType binding value to a SolidColorBrush for WPF bindings, and works one
 * way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Sydalin.DAM.Infrastructure.Common;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Converters
{
    public class ColorTypeToImageSourceValueConverter : IValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			System.Windows.Media.SolidColorBrush brush = null;
			// Any value that is not an ImageColorType, including null, yields a null brush instead
			// of an error.
			if (value is ImageColorType colorType)
			{
				brush = ImageColorConverter.ConvertColorTypeToBrush(colorType);
			}

			return brush;
		}


		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
    }
}
