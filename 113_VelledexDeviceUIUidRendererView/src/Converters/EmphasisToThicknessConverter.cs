/*
 * Maps a boolean emphasis flag to a line thickness: true gives 3.0, and anything else gives the
 * default thickness.
 */
using System;
using System.Globalization;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class EmphasisToThicknessConverter : NonSingletonConverterMarkupExtension<EmphasisToThicknessConverter>
    {
        /// <summary>
        /// Used for false, null or non-boolean input; it is 1.0 unless the constructor overload
        /// supplies another value.
        /// </summary>
        private double defaultThickness = 1.0;

        public EmphasisToThicknessConverter() {}

        public EmphasisToThicknessConverter(double defaultThickness)
        {
            this.defaultThickness = defaultThickness;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double thickness = defaultThickness;
            // Only a boxed true passes; a null value fails the type test.
            if (value is bool &&
                (bool)value)
            {
                thickness = 3.0;
            }

            return thickness;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
