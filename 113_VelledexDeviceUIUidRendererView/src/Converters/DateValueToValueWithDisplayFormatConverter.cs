/*
 * Formats the first value of a multi-binding as a date in the current culture's short date
 * pattern; an unset or null value gives an empty string, and any conversion error is logged
 * instead of being propagated.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class DateValueToValueWithDisplayFormatConverter : MultiBindingConverterMarkupExtension<DateValueToValueWithDisplayFormatConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string returnValue = string.Empty;
            try
            {
                // An unset first value, such as a binding that has not resolved yet, skips
                // formatting and leaves the empty string.
                if (values[0] != DependencyProperty.UnsetValue)
                {
                    DateTime timestamp;
                    if (values[0] == null)
                    {
                        returnValue = "";
                    }
                    else
                    {
                        // Convert.ToDateTime parses strings using the current culture; text it
                        // cannot read throws, the catch below logs it, and the binding shows an
                        // empty string.
                        timestamp = System.Convert.ToDateTime(values[0]);
                        returnValue = timestamp.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                    }
                }
            }
            catch (Exception exception)
            {
                var logEntry = new LogEntry("Error was encountered in DateValueToValueWithDisplayFormatConverter", new[] { "Converter" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                UidRendererServiceLocator.Instance.Logger.Log(logEntry);
            }

            return returnValue;
        }
    }
}
