/*
 * Converter markup extension whose conversions in both directions throw NotImplementedException,
 * so a binding that invokes it gets an exception instead of a value.
 */
namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using Velledex.CCS.Common.Data;

    public class ParameterStateConverter : ConverterMarkupExtension<ParameterStateConverter>
    {        
        /// <summary>
        /// No input yields a result; every call ends in the exception.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // There is no reason to convert back (we don't want to write it!).            
            throw new NotImplementedException();
        }
    }
}
