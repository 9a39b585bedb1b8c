using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// A value converter that turns a zero-based integer index into a one-based string.
    /// </summary>
    public class AlternationIndexConverter : IValueConverter
    {
        /// <summary>
        /// Convert integer value to string value
        /// </summary>
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return string.Empty;
            }

            // Parsing the text accepts ints and also strings holding integers. A value of
            // int.MaxValue wraps to a negative number on increment.
            if (int.TryParse(value.ToString(), out int result))
            {
                // Zero-based index 0 is shown as row "1".
                result++;
                return result.ToString();
            }
            else
            {
                // A non-integer is logged and passed through unchanged instead of throwing.
                string errorText = GetType().Name + ": Integer value is expected";
                UidRendererServiceLocator.Instance.Logger.Log(new ParameterLogEntry(errorText, TraceEventType.Information));
            }
            return value;
        }

        /// <summary>
        /// Logs that converting back is not supported and returns the value unchanged
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            string errorAttr = GetType().Name + ": ConvertBack is intentionally no implementation";
            UidRendererServiceLocator.Instance.Logger.Log(new ParameterLogEntry(errorAttr, TraceEventType.Information));
            // The value is returned as is, so a two-way binding receives the one-based text, not
            // the original index.
            return value;
        }

    }

}
