namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;

    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Common.Helpers;

    /// <summary>
    /// Defines the <see cref="BoolToBorderThicknessConverter" />
    /// </summary>
    public class BoolToBorderThicknessConverter : ConverterMarkupExtension<BoolToBorderThicknessConverter>
    {
        /// <summary>
        /// Defines the _thinThickness
        /// </summary>
        private double _thinThickness = 0.5;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoolToBorderThicknessConverter"/> class.
        /// </summary>
        public BoolToBorderThicknessConverter()
        {

        }

        /// <summary>
        /// The Convert
        /// </summary>
        /// <param name="value">The value<see cref="object"/></param>
        /// <param name="targetType">The targetType<see cref="Type"/></param>
        /// <param name="parameter">The parameter<see cref="object"/></param>
        /// <param name="culture">The culture<see cref="CultureInfo"/></param>
        /// <returns>The <see cref="object"/></returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object result = null;
            try
            {
                // Only a true bool gives the thick 3-unit border. Null, unset, non-bool and false
                // values all fall through to the thin default.
                if (value != null && value != DependencyProperty.UnsetValue && value is bool && (bool)value)
                {
                    result = 3d;
                    return result;
                }
            }
            catch (Exception ex)
            {
                // The logger comes from the shared service locator, and the thin default is still
                // returned after logging.
                var uidRendererServiceLocator = UidRendererServiceLocator.Instance;
                uidRendererServiceLocator.Logger.Log(new CCS.Common.Logging.Interfaces.LogEntry($"Error converting boolean to thickness {ex}", System.Diagnostics.TraceEventType.Error));
            }

            // The default is a double, the same type as the 3 returned on true.
            return _thinThickness;
        }

        /// <summary>
        /// The ConvertBack
        /// </summary>
        /// <param name="value">The value<see cref="object"/></param>
        /// <param name="targetType">The targetType<see cref="Type"/></param>
        /// <param name="parameter">The parameter<see cref="object"/></param>
        /// <param name="culture">The culture<see cref="CultureInfo"/></param>
        /// <returns>The <see cref="object"/></returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
