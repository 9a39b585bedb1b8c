/*
 * Turns a bound collection of data points into one double, taken from the first point's Y value,
 * for use as a numeric annotation position; anything that cannot be read as a number yields 0.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Globalization;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class DataPointsToYDataAnnotationConverter : NonSingletonConverterMarkupExtension<DataPointsToYDataAnnotationConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double returnValue = 0d;
            // A value of any other type leaves the result at 0 rather than throwing.
            ItemCollection<IDataPoint> points = value as ItemCollection<IDataPoint>;
            if (points != null)
            {
                IDataPoint point = points.FirstOrDefault();
                double result;
                if (point != null)
                {
                    // Parameter-style Y values hold their number in Value.Data, so that is parsed
                    // instead of the Y object itself; a null Data or unparsable text keeps 0.
                    if (point.YValue is IParameterDataPoint)
                    {
                        var yValue = (IParameterDataPoint)point.YValue;
                        if (yValue.Value.Data != null && double.TryParse(yValue.Value.Data.ToString(), out result))
                        {
                            returnValue = result;
                        }
                    }
                    else if (point.YValue != null && double.TryParse((point.YValue).ToString(), out result))
                    {
                        returnValue = result;
                    }
                }
                else
                {
                    returnValue = 0d;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// One-way only: converting back always yields null.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
