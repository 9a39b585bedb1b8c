/*
 * Maps a ScalingEnum to an Actipro gauge IntervalType: Linear gives equal distances, while any
 * other scaling, or null, gives inverse logarithmic.
 */
using System;
using System.Globalization;
using ActiproSoftware.Windows.Controls.Gauge;
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class ScalingToActiproIntervalTypeConverter : ConverterMarkupExtension<ScalingToActiproIntervalTypeConverter>
    {
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The unboxing cast throws for a value that is not a ScalingEnum; the catch
                // swallows it, and the method then returns false instead of an IntervalType.
                if (value != null && ((ScalingEnum)value) == ScalingEnum.Linear)
                {
                    return IntervalType.EqualDistances;
                }
                else if (value != null)
                {
                    return IntervalType.InverseLogarithmic;
                }

                return IntervalType.InverseLogarithmic;             
            }
            catch (Exception ex)
            {

            }

            return false;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
