/*
 * Converts a raw count at 32 units per millisecond into a time of day on 1 January 1972, and
 * converts an edited DateTime or TimeSpan back into that count. The class keeps no state, so each
 * call stands alone, and exceptions are logged instead of thrown.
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
    /// IntToSize8DateTimeConverter
    ///  Converter to convert int values to date time values and vice-versa.
    /// </summary>
    public class IntToSize8DateTimeConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// Convert 
        /// Converting used date time values to day kind.
        /// </summary>
        /// <param name="value">Binding Value</param>
        /// <param name="targetType">targetType for the binding</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>
        /// retValue or null
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or unset value gets back this bare object.
            object retval = new object();
            try
            {
                if (value == DependencyProperty.UnsetValue || value == null)
                {
                }
                else
                {
                    value = CommonConverter.GetValueData(value);

                    if (value is DateTime)
                    {
                        retval = value;
                    }
                    else
                    {
                        // Dividing by 32 gives milliseconds; a negative or non-numeric value
                        // throws in ToUInt64 and goes to the catch. Example: 119152000 / 32 =
                        // 3723500 ms, shown as 01:02:03.500.
                        TimeSpan diff = TimeSpan.FromMilliseconds((ulong)(System.Convert.ToUInt64(value) / 32));
                        // Whole days in the span are dropped, because only hours through
                        // milliseconds are used.
                        retval = new DateTime(1972, 1, 1, diff.Hours, diff.Minutes, diff.Seconds, diff.Milliseconds);
                    }
                }
            }
            catch (Exception e)
            {
                LogEntry entry = new LogEntry("IntToSize8DateTimeConverter: Convert", TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", e);
                UidRendererServiceLocator.Instance.Logger.Log(entry);

                // On failure the binding gets back the value it sent, after unwrapping if that
                // step succeeded.
                retval = value;
            }

            return retval;
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>
        /// retValue or null
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object retValue = new object();
            try
            {
                if (value is DateTime || value is TimeSpan)
                {
                    // A TimeSpan is placed on the same 1972-01-01 base that Convert uses, so the
                    // subtraction below leaves just the span.
                    DateTime date = value is TimeSpan ? new DateTime(1972, 1, 1).Add((TimeSpan)value) : (DateTime)value;
                    DateTime offset = new DateTime(1972, 1, 1);
                    TimeSpan ts = date.Subtract(offset);
                    // Duration makes the distance absolute, so a date before the base still gives
                    // a positive count. Days past the base are counted too; for example,
                    // 1972-01-02 00:00 gives 86400000 * 32.
                    TimeSpan diff = ts.Duration();
                    // The cast to ulong drops fractions of a millisecond before scaling by 32.
                    retValue = (ulong)diff.TotalMilliseconds * 32;
                }
                else
                {
                    // Any other type gets back a bare object.
                    return retValue;
                }
            }
            catch (Exception e)
            {
                LogEntry entry = new LogEntry("IntToSize8DateTimeConverter: ConvertBack", TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", e);
                UidRendererServiceLocator.Instance.Logger.Log(entry);
            }

            return retValue;
        }

        #endregion ///IValueConverter Members
    }
}
