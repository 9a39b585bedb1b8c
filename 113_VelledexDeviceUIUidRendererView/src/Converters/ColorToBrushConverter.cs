/*
 * Wraps a bound Color in a new SolidColorBrush. The value is cast directly, so anything that is
 * not a Color throws. Conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class ColorToBrushConverter : ConverterMarkupExtension<ColorToBrushConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new SolidColorBrush((Color)value);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
