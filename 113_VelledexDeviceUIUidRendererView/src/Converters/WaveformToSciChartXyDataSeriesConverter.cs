/*
 * Builds a SciChart XyDataSeries of doubles from a multi-binding, where values[0] supplies the
 * data points and values[1] the series name. Each point's X and Y go through GetValue, which reads
 * the wrapped data of parameter points or parses the text of any other value, falling back to 0.
 * Unsorted data is accepted, so points keep their input order. ConvertBack returns null.
 */
#region Imports

using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using SciChart.Charting.Model.DataSeries;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

#endregion Imports

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Convert a trend view model to an observable collection to bind to a sci chart xy data series.
    /// </summary>
    public class WaveformToSciChartXyDataSeriesConverter : MultiBindingConverterMarkupExtension<WaveformToSciChartXyDataSeriesConverter>
    {
        public override object Convert(object[] values,
                                       Type targetType,
                                       object parameter,
                                       CultureInfo culture)
        {
            var result = new XyDataSeries<double, double>();
            result.AcceptsUnsortedData = true;
            // Requires at least two values, since a shorter array throws here; a non-string second
            // value gives a null name and leaves SeriesName unset.
            var name = values[1] as string;

            // If the first value is not a collection of data points, an empty series is returned.
            if (values[0] is ICollection<IDataPoint> collection)
            {
                using (var enumerator = collection.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var point = enumerator.Current;
                        var xValue = GetValue(point.XValue);
                        var yValue = GetValue(point.YValue);
                        // Unparsable coordinates are appended as 0 rather than skipped, so an X of
                        // "abc" with a Y of 5 adds the point (0, 5).
                        result.Append(xValue, yValue);
                    }
                }
            }

            if (!String.IsNullOrEmpty(name))
            {
                result.SeriesName = name;
            }

            return result;
        }

        /// <summary>
        /// A parameter point yields 0 when its wrapped data is null or unparsable, while a null
        /// plain value throws on ToString and is not caught here.
        /// </summary>
        private double GetValue(object value)
        {
            double number = 0;
            double doubleValue = 0;

            if (value is IParameterDataPoint)
            {
                IParameterDataPoint dataPoint = (IParameterDataPoint)value;

                if (dataPoint.Value.Data != null && Double.TryParse(dataPoint.Value.Data.ToString(), out number))
                {
                    doubleValue = number;
                }
            }
            else if (Double.TryParse(value.ToString(), out number))
            {
                doubleValue = number;
            }

            return doubleValue;
        }

        #region IMultiValueConverter Methods

        public override object[] ConvertBack(Object value,
                                             Type[] targetTypes,
                                             Object parameter,
                                             CultureInfo culture)
        {
            // Returns null without converting anything back to the source values.
            return null;
        }

        #endregion IMultiValueConverter Methods
    }
}
