/*
 * Shrinks a bound width by a fixed amount for a tab control binding, logging instead of throwing
 * when the input cannot be read as a number. Convert parses the value's text form and returns 0
 * whenever parsing fails or throws. ConvertBack only logs and returns null.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Markup;

namespace Velledex.DeviceUI.UidRenderer.View.Converters.TabControl
{
    public class TabControlWidthConverter : ConverterMarkupExtension<TabControlWidthConverter>
    {
        /// <summary>
        /// Subtracted from every parsed width, so 300 becomes 285; results are not clamped, so a
        /// width of 10 yields -5.
        /// </summary>
        private readonly double WidthReduction = 15;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double width = default(double);
            double result = 0.00;
            ILogger logger = UidRendererServiceLocator.Instance.Logger;

            try
            {
                // A null value throws on ToString here and is handled by the catch below, leaving
                // result at 0.
                if (double.TryParse(value.ToString(), out width))
                {
                    result = width - WidthReduction;
                }

                else
                {
                    logger.Log(new UidRendererLogEntry($"TabControlWidthConverter: Could not convert, double value type is expected: ({value})",
                                                        TraceEventType.Error));
                }
            }
            catch (Exception ex)
            {
                UidRendererLogEntry logEntry = new UidRendererLogEntry($"TabControlWidthConverter: Exception caught - " + ex.Message, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                logger.Log(logEntry);
            }

            // Stays 0.0 after a failed parse or a caught exception, so the target gets a zero
            // width rather than an error.
            return result;
        }

        public override object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            UidRendererServiceLocator.Instance.Logger.Log(new UidRendererLogEntry("TabControlWidthConverter.ConvertBackis not implemented so it returns null", TraceEventType.Information));

            return null;
        }
    }
}
