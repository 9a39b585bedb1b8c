/*
 * Supplies the label text for a gauge meter legend from a bound ParameterViewModel, using
 * LegendLabel when it has text and the ordinary Label otherwise. Like the legend help converter,
 * it logs errors through the service locator's logger and returns an empty string for them, and
 * ConvertBack only logs and returns null.
 */
namespace Velledex.DeviceUI.UidRenderer.View.Converters.GaugeMeter
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
    using Velledex.DeviceUI.UidRenderer.Common.ViewModels;

    /// <summary>
    /// The gauge meter legend label converter.
    /// </summary>
    public class GaugeMeterLegendLabelConverter : ConverterMarkupExtension<GaugeMeterLegendLabelConverter>
    {
        /// <summary>
        /// The convert.
        /// </summary>
        /// <param name="value"> The value.</param>
        /// <param name="targetType">The target Type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>returns object.</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;

            var logger = UidRendererServiceLocator.Instance.Logger;
            try
            {
                var parameterViewModel = value as ParameterViewModel;

                // A null value and a value of any other type both end up here, because the as cast
                // gives null for each. The offending value is included in the log text.
                if (parameterViewModel == null)
                {
                    logger.Log(new UidRendererLogEntry(string.Format("GaugeMeterLegendLabelConverter: Could not convert, invalid object ({0})", value), TraceEventType.Error));
                    return result;
                }

                var label = parameterViewModel.LegendLabel;

                // Because of IsNullOrEmpty, an empty LegendLabel counts as missing, so "" falls
                // through to Label in the same way null does.
                if (!string.IsNullOrEmpty(label))
                {
                    result = label;
                }
                else
                {
                    // Label is returned as it is, so a null Label makes the result null rather
                    // than the empty default.
                    result = parameterViewModel.Label;
                }
            }
            catch (Exception exc)
            {
                var logEntry = new UidRendererLogEntry("GaugeMeterLegendLabelConverter: Exception caught - " + exc.Message, TraceEventType.Error);
                // Storing the exception object keeps its stack trace in the log entry alongside
                // the message.
                logEntry.ExtendedProperties.Add("Exception", exc);

                logger.Log(logEntry);
            }

            return result;
        }

        /// <summary>
        /// The convert back.
        /// </summary>
        /// <param name="value">The Value.</param>
        /// <param name="targetTypes">The target Types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>returns object.</returns>
        public override object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            // Nothing maps label text back to a view model, so this logs at information level and
            // returns null.
            UidRendererServiceLocator.Instance.Logger.Log(new UidRendererLogEntry("GaugeMeterLegendLabelConverter.ConvertBackis not implemented so it returns null", TraceEventType.Information));

            return null;
        }
    }
}
