namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Turns any bound value into a double, falling back to 0.0 so the target never receives null.
    /// </summary>
    public class ObjectToDoubleValueConverter : ConverterMarkupExtension<ObjectToDoubleValueConverter>
    {
        /// <summary>
        /// Convert the object to double value.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double x = 0.0;
            // Parsing uses the current thread culture, not the culture argument, so decimal
            // separators follow the machine settings.
            if(value != null && double.TryParse(value.ToString(),out double parsed))
            {
                x = parsed;
            }
            return x;
        }

        /// <summary>
        /// Convert the object value back.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
