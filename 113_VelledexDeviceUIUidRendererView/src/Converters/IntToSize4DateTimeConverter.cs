/*
 * Converts a raw time count, scaled at 32 units per millisecond, into a time of day on 1 January
 * 1984, and turns an edited DateTime or TimeSpan back into that raw scale. Convert stores the raw
 * value and the format string from its second binding in fields. ConvertBack reads both fields, so
 * it depends on an earlier Convert on the same instance to supply the format and the time parts
 * the user did not edit. Both directions use the private helper that turns a raw count into a
 * DateTime, and every method logs exceptions through the service locator instead of throwing.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// IntToSize4DateTimeConverter 
    /// Converter to convert int values to date time values and vice-versa.
    /// </summary>
    public class IntToSize4DateTimeConverter : IMultiValueConverter
    {
        #region Member variables

        /// <summary>
        /// Raw count from the latest Convert, at 32 units per millisecond; ConvertBack takes the
        /// time parts that were not edited from it.
        /// </summary>
        private long lastRawValue;

        /// <summary>
        /// Variable for holding the Format string
        /// </summary>
        private string format;

        #endregion ///Member variables

        #region IMultiValueConverter Members

        /// <summary>
        /// Convert 
        /// converting used date time values to day kind.
        /// </summary>
        /// <param name="values">values</param>
        /// <param name="targetType">targetType for the binding</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>
        /// retValue or null
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returned as a bare object when values is null; when a later step throws, whatever
            // was assigned before the throw is returned.
            object retValue = new object();
            object value = null;
            try
            {
                if (values != null)
                {
                    // Takes the first value of binding as value.
                    value = CommonConverter.GetValueData(values[0]);
                    // A DateTime is brought to the raw scale as its time of day in milliseconds
                    // times 32, so ConvertBack has an offset whichever type arrived. Any other
                    // value must convert to Int64, or the catch below logs it.
                    lastRawValue = value is DateTime ? (long)((DateTime)value).TimeOfDay.TotalMilliseconds * 32 : System.Convert.ToInt64(value);

                    if (value is DateTime)
                    {
                        retValue = value;
                    }
                    else
                    {
                        // Example: 117152000 / 32 = 3661000 ms, which gives 01:01:01 on
                        // 1984-01-01.
                        retValue = GetDateTimeFromRawOpt(lastRawValue);
                        if (values.Length >= 2)
                        {
                            // Kept in the field for ConvertBack; a null second binding becomes an
                            // empty format.
                            format = values[1] == null ? string.Empty : values[1].ToString();
                            // Only a third binding whose text is "Read" turns the result into a
                            // formatted string; otherwise the DateTime itself is returned.
                            if (values.Length == 3 && values[2].ToString() == "Read")
                            {
                                DateTime dateTime = System.Convert.ToDateTime(retValue);
                                retValue = dateTime.ToString(format);
                            }
                        }
                    }
                }
                else
                {
                    LogEntry entry = new LogEntry("IntToSize4DateTimeConverter: No value binding to convert", TraceEventType.Information);
                    UidRendererServiceLocator.Instance.Logger.Log(entry);
                }
            }
            catch (Exception e)
            {
                LogEntry entry = new LogEntry("IntToSize4DateTimeConverter: Convert", TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", e);
                UidRendererServiceLocator.Instance.Logger.Log(entry);
            }

            return retValue;
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetTypes">targetTypes</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>
        /// retValue or null
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Two slots hold the raw count and the format; both stay null for an unset value or
            // for a value that is neither DateTime nor TimeSpan.
            object[] retValue = new object[2];
            try
            {
                if (value == DependencyProperty.UnsetValue)
                {
                    return retValue;
                }

                if (value is DateTime || value is TimeSpan)
                {
                    // A TimeSpan is placed on DateTime.MinValue, so only its time parts matter.
                    DateTime val = value is TimeSpan ? DateTime.MinValue.Add((TimeSpan)value) : (DateTime)value;
                    DateTime dtOffset = GetDateTimeFromRawOpt(lastRawValue);

                    // With an "HH:MM" format the seconds are not part of the edit, so they are
                    // restored from the last converted raw value.
                    if ((format ?? string.Empty).ToUpper() == "HH:MM")
                    {
                        val = new DateTime(val.Year, val.Month, val.Day, val.Hour, val.Minute, dtOffset.Second);
                    }

                    // For a single-part format only that part comes from the edited value and the
                    // rest comes from lastRawValue. Formats are compared upper-cased, so "mm" and
                    // "MM" both reach the minute case, and "hh" reaches the hour case.
                    switch ((format ?? string.Empty).ToUpper())
                    {
                        case "HH":
                        case "H":
                            val = new DateTime(val.Year, val.Month, val.Day, val.Hour, dtOffset.Minute, dtOffset.Second);
                            break;

                        case "MM":
                            val = new DateTime(val.Year, val.Month, val.Day, dtOffset.Hour, val.Minute, dtOffset.Second);
                            break;

                        case "SS":
                            val = new DateTime(val.Year, val.Month, val.Day, dtOffset.Hour, dtOffset.Minute, val.Second);
                            break;
                    }

                    // The hour is read as 0 to 23. With a lowercase "hh" or "h" format, an hour of
                    // 12 or less is moved 12 hours on; for example, 3 becomes 15.
                    int dt = System.Convert.ToInt16(val.ToString("HH"));
                    if (dt <= 12 && (format == "hh" || format == "h"))
                    {
                        dt += 12;
                    }

                    // Seconds of the day times 32000 give the raw scale of 32 per millisecond, and
                    // the product is computed as ulong. Example: 13:05:07 gives (13*60+5)*60+7 =
                    // 47107, and 47107 * 32000 = 1507424000.
                    ulong optDt = (ulong)((((dt * 60) + val.Minute) * 60) + val.Second) * 32000;
                    retValue[0] = optDt;
                    retValue[1] = format;
                }
                else
                {
                    return retValue;
                }
            }
            catch (Exception e)
            {
                LogEntry entry = new LogEntry("IntToSize4DateTimeConverter: ConvertBack", TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", e);
                UidRendererServiceLocator.Instance.Logger.Log(entry);
            }

            return retValue;
        }

        #endregion ///IMultiValueConverter Members

        #region Private Methods

        /// <summary>
        /// GetDateTimeFromRaw
        /// </summary>
        /// <param name="rawValue">rawValue</param>
        /// <returns> retDateTime or defaultdatetime</returns>
        private DateTime GetDateTimeFromRawOpt(long rawValue)
        {
            // The default DateTime (0001-01-01 00:00:00) is returned when building the date
            // throws, for example with a negative raw value.
            DateTime retDateTime = new DateTime();
            try
            {
                // Undoes the scale of 32 units per millisecond.
                rawValue = rawValue / 32;
                TimeSpan diff = TimeSpan.FromMilliseconds((double)rawValue);
                // Only hours, minutes and seconds are kept, so milliseconds are dropped and a span
                // of 24 hours or more wraps into the same day.
                retDateTime = new DateTime(1984, 1, 1, diff.Hours, diff.Minutes, diff.Seconds);
            }
            catch (Exception e)
            {
                LogEntry entry = new LogEntry("IntToSize4DateTimeConverter: GetDateTimeFromRawOpt", TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", e);
                UidRendererServiceLocator.Instance.Logger.Log(entry);
            }

            return retDateTime;
        }

        #endregion //Private method
    }
}
