namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Common.Helpers;
    using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;

    /// <summary>
    /// Convert Custom Datetime Timespan to The Timespan Value
    /// </summary>
    public class IntToTimeSpanConverter : IValueConverter
    {
        /// <summary>
        /// This Method is used to overrider Convert for Date and Time Conversion for Xemc ScheduleTime Attribut
        /// </summary>
        /// <param name="value">Converter Value</param>
        /// <param name="targetType">target Type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Current Culture</param>
        /// <returns>TimeSpan</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays a plain object when the value is null or unset, so the binding gets an empty
            // object rather than a TimeSpan.
            var converterAttributeViewModel = new object();
            try
            {
                if (value != DependencyProperty.UnsetValue && value != null)
                {
                    value = CommonConverter.GetValueData(value);
                    if (!(value is TimeSpan))
                    {
                        // The raw count is in units of 1/32 millisecond. For example, 115200000 /
                        // 32 gives 3600000 ms, which is 01:00:00. Integer division drops any
                        // remainder below one millisecond.
                        var timeSpanvalue = TimeSpan.FromMilliseconds((System.Convert.ToUInt64(value) / 32));
                        // Only hours, minutes and seconds are kept, so whole days and milliseconds
                        // are dropped. A count of 25 hours shows as 01:00:00.
                        converterAttributeViewModel = new TimeSpan(timeSpanvalue.Hours, timeSpanvalue.Minutes, timeSpanvalue.Seconds);
                    }
                    else
                    {
                        converterAttributeViewModel = value;
                    }
                }
            }
            catch (Exception ex)
            {
                var logEntry = new LogEntry("IntToTimeConverter: Convert", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                UidRendererServiceLocator.Instance.Logger.Log(logEntry);
                // On failure the unwrapped value from GetValueData is handed back unchanged, not a
                // TimeSpan.
                converterAttributeViewModel = value;
            }

            return converterAttributeViewModel;
        }

        /// <summary>
        /// This Method is used to convert the Back value for Converter for scheduleday
        /// </summary>
        /// <param name="value">ConverterValue</param>
        /// <param name="targetTypes">Target Type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">current Culture</param>
        /// <returns>ConvertBack Value</returns>
        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            var year1980 = new object();
            try
            {
                if (value is TimeSpan || value is DateTime)
                {
                    var timeSpanvalue = value is DateTime ? ((DateTime)value).TimeOfDay : (TimeSpan)value;
                    // This is the inverse of Convert: seconds times 32000 gives 1/32 ms units, so
                    // 01:00:00 becomes 3600 * 32000 = 115200000. Days and milliseconds are not
                    // encoded. The result is converted to uint.
                    year1980 = CommonConverter.ConvertToTargetType(((ulong)((((timeSpanvalue.Hours * 60) + timeSpanvalue.Minutes) * 60) + timeSpanvalue.Seconds) * 32000), typeof(uint));
                }
            }
            catch (Exception ex)
            {
                var logEntry = new LogEntry("IntToTimeConverter: ConvertBack", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                UidRendererServiceLocator.Instance.Logger.Log(logEntry);
            }

            // Stays a plain object when the value is neither a TimeSpan nor a DateTime, or when
            // the conversion throws.
            return year1980;
        }
    }
}
