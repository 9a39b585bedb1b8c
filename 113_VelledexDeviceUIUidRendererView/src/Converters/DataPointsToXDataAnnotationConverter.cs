using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Globalization;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Converter class for X-position of the plot annotation
    /// </summary>
    public class DataPointsToXDataAnnotationConverter : NonSingletonConverterMarkupExtension<DataPointsToXDataAnnotationConverter>
    {
        #region DataPointsToXDataAnnotationConverter Members
        /// <summary>
        /// Converts the source value to the target value using the specified conversion
        /// </summary>
        /// <param name="value">source value</param>
        /// <param name="targetType">target Type</param>
        /// <param name="parameter">NA</param>
        /// <param name="culture">NA</param>
        /// <returns>value to be displayed or X-axis position of plot annotation </returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first data point positions the annotation; an empty or missing collection
            // puts it at 0.
            double val = 0.0, i = 0.0;
            ItemCollection<IDataPoint> dataPoints = value as ItemCollection<IDataPoint>;
            if(dataPoints != null)
            {
                IDataPoint d = dataPoints.FirstOrDefault();
                if(d != null)
                {
                    // A parameter data point is read through its inner value's data; null or
                    // unparsable data leaves the position at 0.
                    if(d.XValue is IParameterDataPoint)
                    {
                        IParameterDataPoint t = (IParameterDataPoint)d.XValue;
                        if(t.Value.Data != null)
                        {
                            if(double.TryParse(t.Value.Data.ToString(), out i))
                                val = i;
                        }
                    }
                    else if(d.XValue == null || !double.TryParse(d.XValue.ToString(), out i))
                        val = 0;
                    else
                        val = i;
                }
            }

            return val;
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="value">NA</param>
        /// <param name="targetType">NA</param>
        /// <param name="parameter">NA</param>
        /// <param name="culture">NA</param>
        /// <returns>null</returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The annotation position is display only, so nothing flows back to the source.
            return null;
        }
        #endregion
    }
}
