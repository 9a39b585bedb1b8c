/*
 * Builds a SciChart XY series from a multi-binding, turning each entry of the collection in
 * values[0] into one point. Each point's Y is parsed from the entry, and its X is evenly spaced.
 * values[1] gives the spacing, values[2] the X of the first point, values[3] an optional point
 * limit and values[4] the series name. Conversion runs one way only.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;
using SciChart.Charting.Model.DataSeries;
using System;
using System.Globalization;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class ObjectToDataSeriesConverterYT : MultiBindingConverterMarkupExtension<ObjectToDataSeriesConverterYT>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            //return serie
            var yttSeries = new XyDataSeries<double, double>();
            // Lets Append take X values out of ascending order, which happens when the spacing
            // from values[1] is negative.
            yttSeries.AcceptsUnsortedData = true;

            var arrayParameter = values[0] as ItemCollection<object>;

            double minimumX = 0.0;
            double maximumX = 0.0;

            // values[3] is used as the count only when it is a boxed int; otherwise no limit applies.
            int count = values[3] is int limit ? limit : 0;

            // At least six values are needed before values[4] is read as the name; with five or
            // fewer the series keeps its default name.
            if (values.Count() > 5)
            {
                //convert the needed value
                var seriesName = string.Empty;
                if (values[4] != null && !string.IsNullOrEmpty(values[4].ToString()))
                {
                    seriesName = values[4].ToString();
                }

                yttSeries.SeriesName = string.IsNullOrEmpty(seriesName) ? String.Empty : seriesName;
            }

            if (values[1] !=null && double.TryParse(values[1].ToString(), out double parsedMinimumX))//minimumX
            {
                minimumX = parsedMinimumX;
            }
            if(values[2]!=null && double.TryParse(values[2].ToString(), out double parsedMaximumX))//maximum
            {
                maximumX = parsedMaximumX;
            }

            if (arrayParameter != null)
            {
                if (arrayParameter.Count > 0)
                {
                    for (int i = 0; i < arrayParameter.Count; i++)//data index
                    {
                        // A count of zero or less means no limit; for example, a count of 3 stops
                        // after indices 0, 1 and 2.
                        if (count > 0 && i == count)
                        {
                            break;
                        }

                        // A Y that cannot be parsed stays 0 rather than skipping the point, so the
                        // X spacing of later points is kept.
                        double yValue = 0.0;
                        double parsedY = 0.0;
                        var item = arrayParameter[i];

                        if (item is IParameterViewModel)
                        {
                            object data = ((IParameterViewModel)item).Value.Data;
                            if (data != null && double.TryParse(data.ToString(), out parsedY))
                            {
                                yValue = parsedY;
                            }
                        }
                        else if (double.TryParse(item.ToString(), out parsedY))
                        {
                            yValue = parsedY;
                        }

                        // For example, minimumX 0.5, maximumX 10 and i 3 give X = 10 + 0.5 * 3 =
                        // 11.5.
                        yttSeries.Append(maximumX + minimumX * i, yValue);
                    }
                }
            }

            return yttSeries;
        }


        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
