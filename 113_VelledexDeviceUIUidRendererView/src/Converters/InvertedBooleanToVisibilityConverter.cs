namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;

    /// <summary>
    /// <para>Inverted Boolean to Visibility Convert, if passed Collapsed instead of True or false</para>
    /// </summary>
    public class InvertedBooleanToVisibilityConverter : ConverterMarkupExtension<InvertedBooleanToVisibilityConverter>
    {
        /// <summary>
        /// Convert When true, return Hidden (or Collapsed when the parameter is "Collapsed"), otherwise Visible
        /// </summary>
        /// <param name="value">Convert Value</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Current Culture</param>
        /// <returns>return Converter Value</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visible = Visibility.Visible;
            var invert = false;
            var visibility = parameter as string;

            // If passing in "Collapsed", collapse instead of hiding
            if (!string.IsNullOrEmpty(visibility))
            {
                // The match is case-sensitive and exact. Any other parameter, such as "collapsed",
                // falls back to Hidden.
                if (visibility.Equals("Collapsed"))
                {
                    invert = true;
                }
            }
            
            try
            {
                // A null or non-bool value throws here and is swallowed, so the result stays
                // Visible.
                if ((bool)value)
                {
                    // True hides the element. Hidden keeps its layout space, while Collapsed
                    // removes it.
                    visible = invert ? Visibility.Collapsed : Visibility.Hidden;
                }
            }
            catch (Exception)
            {
                // intentionally do nothing, so the default value is set.
            }
            
            return visible;
        }

        /// <summary>
        /// Convert Back When true , convert to target type and return or when visible convert to target type and return
        /// </summary>
        /// <param name="value">Convert Value</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Current Culture</param>
        /// <returns>return Converter Value</returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // There is no reverse mapping, so this always returns null.
            return default(object);
        }
    }
}
