namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;

    /// <summary>
    /// Converts source value to target value based on settings to enable or disable label
    /// </summary>
    public class ValueToAlignmentConverter : ConverterMarkupExtension<ValueToAlignmentConverter>
    {
        /// <summary>
        /// Converter from source value to target value
        /// </summary>
        /// <param name="value">Source value</param>
        /// <param name="targetType">Target type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture</param>
        /// <returns>Label position</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-empty text, including whitespace, aligns right; null or empty aligns left.
            return value != null && !string.IsNullOrEmpty(value.ToString()) ? "Right" : "Left"; 
        }

        /// <summary>
        /// Converter from target value to source value
        /// </summary>
        /// <param name="value">Target value</param>
        /// <param name="targetType">Target type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture</param>
        /// <returns>Value</returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The alignment is display only and is never written back to the source.
            throw new NotSupportedException();
        }
    }

}
