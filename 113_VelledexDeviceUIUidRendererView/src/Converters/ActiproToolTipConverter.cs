/*
 * Builds tooltip text from two bound values. If only one has text, it is returned alone. If both
 * have text, they are joined with two line breaks, so a blank line separates them.
 */
using System;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Value converter that combines two texts into a tooltip.
    /// </summary>
    public class ActiproToolTipConverter : MultiBindingConverterMarkupExtension<ActiproToolTipConverter>
    {
        /// <summary>
        /// Convert
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Present means the value is not null, its text is not empty, and it is not unset.
            bool hasFirst = values[0] != null && !string.IsNullOrEmpty(values[0].ToString())
                && values[0] != DependencyProperty.UnsetValue;
            bool hasSecond = values[1] != null && !string.IsNullOrEmpty(values[1].ToString())
                && values[1] != DependencyProperty.UnsetValue;
            // Empty means only null or empty text; an unset value is not counted here.
            bool firstEmpty = values[0] == null || string.IsNullOrEmpty(values[0].ToString());
            bool secondEmpty = values[1] == null || string.IsNullOrEmpty(values[1].ToString());

            // For example, "Speed" and "" give "Speed", while "Speed" and "km/h" give "Speed", a
            // blank line, then "km/h".
            if (hasFirst && secondEmpty)
                return string.Format("{0}", values[0]);
            else if (firstEmpty && hasSecond)
                return string.Format("{0}", values[1]);
            else if (hasFirst && hasSecond)
                return string.Format("{0}{1}{2}{3}", values[0], Environment.NewLine, Environment.NewLine, values[1]);
            // Reached when both values are null or empty, and when an unset value is paired with a
            // value that is not counted as empty.
            return null;

        }

        // No need to implement converting back on a one-way binding
        /// <summary>
        /// Convert back
        /// </summary>
        public override object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
