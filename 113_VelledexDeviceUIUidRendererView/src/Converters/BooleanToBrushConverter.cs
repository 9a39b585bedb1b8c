namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Media;

    /// <summary>
    /// Defines the <see cref="BooleanToBrushConverter" />
    /// </summary>
    public class BooleanToBrushConverter : MultiBindingConverterMarkupExtension<BooleanToBrushConverter>
    {
        #region Methods

        /// <summary>
        /// The ConvertBack
        /// </summary>
        /// <param name="value">The value<see cref="object"/></param>
        /// <param name="targetTypes">The targetTypes<see cref="Type[]"/></param>
        /// <param name="parameter">The parameter<see cref="object"/></param>
        /// <param name="culture">The culture<see cref="CultureInfo"/></param>
        /// <returns>The <see cref="object[]"/></returns>
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// The Convert
        /// </summary>
        /// <param name="values">The value<see cref="object[]"/></param>
        /// <param name="targetType">The targetType<see cref="Type"/></param>
        /// <param name="parameter">The parameter<see cref="object"/></param>
        /// <param name="culture">The culture<see cref="CultureInfo"/></param>
        /// <returns>The <see cref="object"/></returns>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var newBrush = new SolidColorBrush();
            // The cast sits outside the try, so a missing or non-bool second value throws to the
            // caller.
            var IsValueValid = (bool)values[1];

            try
            {
                if (IsValueValid)
                {
                    // The first value is read as a decimal integer and written as six hex digits,
                    // so 255 gives "#0000FF". Values above 0xFFFFFF give longer strings that may
                    // fail to parse.
                    var colorValue = int.Parse(values[0].ToString());
                    var colorText = String.Format("#{0:X6}", colorValue);
                    newBrush = Brushes.Black;

                    switch (colorValue)
                    {
                        // Zero keeps black instead of being parsed.
                        case 0:
                            break;
                        default:
                            // A parse failure leaves newBrush black, since it was set just before.
                            newBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(colorText));
                            break;
                    }
                }
                else
                {
                    newBrush = Brushes.Transparent;
                }
            }
            catch (Exception)
            {
                // Do nothing if there's an exception
            }

            return newBrush;
        }

        #endregion Methods
    }
}
