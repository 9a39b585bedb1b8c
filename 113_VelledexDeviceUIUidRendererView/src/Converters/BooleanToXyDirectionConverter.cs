namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Globalization;
    using Velledex.DeviceUI.UidRenderer.Common.Helpers;
    using SciChart.Charting;

    /// <summary>
    /// Defines the <see cref="BooleanToXyDirectionConverter" />
    /// </summary>
    public class BooleanToXyDirectionConverter : ConverterMarkupExtension<BooleanToXyDirectionConverter>
    {
        #region Methods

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
            // A non-bool value throws here, because the cast sits outside the try.
            var boolValue = (bool)value;

            // XDirection is only a fallback; every bool maps to XY or Y.
            var result = XyDirection.XDirection;

            try
            {
                switch (boolValue)
                {
                    case true:
                        result = XyDirection.XYDirection;
                        break;
                    case false:
                        result = XyDirection.YDirection;
                        break;
                }
            }
            catch (Exception)
            {
                // Do nothing if there's an exception
            }

            return result;
        }

        #endregion Methods
    }
}
