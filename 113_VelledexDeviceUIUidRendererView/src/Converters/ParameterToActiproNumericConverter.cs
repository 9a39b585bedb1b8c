namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Windows;

    public class ParameterToActiproNumericConverter : NonSingletonConverterMarkupExtension<ParameterToActiproNumericConverter>
    {
        /// <summary>
        /// Null, unset values and NaN all become 0.0, so the gauge always receives a finite double.
        /// </summary>
        public override object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            if ( value == null )
            {
                return 0.0d;
            }

            if ( value == DependencyProperty.UnsetValue )
            {
                return 0.0d;
            }

            if ( this.IsNaN( value ) == true )
            {
                return 0.0d;
            }
            else
            {
                // Hack: Actipro silver light gauge does not like parameter values being directly bound to it.
                // It issues debug output saying something is going to throw - I found that this caused 
                // Actipro gauge to stop functioning, so bind to value instead of parameter.

                double BoundValue = 0.0d;

                // Values that fail to parse leave BoundValue at 0.0.
                double.TryParse( value.ToString(), out BoundValue );
                return BoundValue;
            }
        }

        public override object ConvertBack( object value , Type targetType , object parameter , System.Globalization.CultureInfo culture )
        {
            // There is no reason to convert back (we don't want to write it!).
            return null;
        }

        /// <summary>
        /// Returns null for any type other than float, double or long, and null is not equal to
        /// true, so those values are not treated as NaN and are parsed instead.
        /// </summary>
        private bool? IsNaN( object value )
        {
            if ( value is float )
                return new bool?( float.IsNaN( (float)value ) );
            if ( value is double )
                return new bool?( double.IsNaN( (double)value ) );
            if ( value is long )
                return new bool?( false );
            return new bool?();
        }
    }
}
