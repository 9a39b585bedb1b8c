using Velledex.CCS.Common.Data;
using System;
using System.Globalization;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Converter to convert scaling to bool. With scaling linear vertical scale is available.
    /// </summary>
    public class ScalingToBoolConverter : ConverterMarkupExtension<ScalingToBoolConverter>
    {
        
        /// <summary>
        /// Only linear scaling returns true; null returns false, and a value that is not a
        /// ScalingEnum throws on the cast.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                //if scaling is in linear,vertical scale is available.
                return ((ScalingEnum)value) ==ScalingEnum.Linear;
            }

            return false;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
