/*
 * Returns the bound value as text for an axis label. An unset or null value shows the last usable
 * label, or empty text before there is one, so each markup use needs its own instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Converts to string to label axis.
    /// </summary>
    public class AxisLabelConverter : NonSingletonConverterMarkupExtension<AxisLabelConverter>
    {
        /// <summary>
        /// Persists across calls, so it is per-instance label state.
        /// </summary>
        private string defaultValue = string.Empty;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != DependencyProperty.UnsetValue && value != null)
            {
                this.defaultValue = value.ToString();
            }

            return this.defaultValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
