/*
 * Turns a bound ParameterViewModel into the help text for a gauge meter legend, preferring
 * LegendHelp and falling back to the parameter's general Help data. Failures are logged through
 * the service locator's logger and produce an empty string instead of an exception, and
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
    /// The gauge meter legend help converter.
    /// </summary>
    public class GaugeMeterLegendHelpConverter : ConverterMarkupExtension<GaugeMeterLegendHelpConverter>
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
            // The empty string is the result for a wrong input type and for any exception, because
            // it is replaced only after a source value has been read.
            string result = string.Empty;

            // The logger is fetched before the try block so that both the type check and the catch
            // handler can use it.
            var logger = UidRendererServiceLocator.Instance.Logger;
            try
            {
                var parameterViewModel = value as ParameterViewModel;

                // This check catches a null value and a value of any other type, because the as
                // cast yields null for both.
                if (parameterViewModel == null)
                {
                    logger.Log(new UidRendererLogEntry(string.Format("GaugeMeterLegendHelpConverter: Could not convert, invalid object ({0})", value), TraceEventType.Error));
                    return result;
                }

                var help = parameterViewModel.LegendHelp;

                if (!string.IsNullOrEmpty(help))
                {
                    result = help;
                }
                else
                {
                    // This fallback runs when LegendHelp is null or empty. If Help or its Data is
                    // null, the exception is caught below and the result stays empty.
                    result = parameterViewModel.Help.Data.ToString();
                }
            }
            catch (Exception exc)
            {
                var logEntry = new UidRendererLogEntry("GaugeMeterLegendHelpConverter: Exception caught - " + exc.Message, TraceEventType.Error);
                // The full exception is stored in ExtendedProperties so that the log keeps more
                // than just the message.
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
            UidRendererServiceLocator.Instance.Logger.Log(new UidRendererLogEntry("GaugeMeterLegendHelpConverter.ConvertBackis not implemented so it returns null", TraceEventType.Information));

            return null;
        }
    }
}
