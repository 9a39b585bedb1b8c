/*
 * Builds SciChart XyDataSeries<double, double> objects from bound data so that parameters can be
 * plotted as a curve or as straight reference lines. The multi-binding converter pairs X entries
 * with Y entries by index, optionally capped and named. The vertical and horizontal converters
 * turn one bound value into 100 points at a constant X or a constant Y. An entry is read from an
 * IParameterViewModel's attribute data or from its own text, and anything unparsable is plotted as
 * 0.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

using Velledex.DeviceUI.UidRenderer.Interfaces;

using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;

// ReSharper disable once CheckNamespace
namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    #region Usings

    #endregion

    /// <summary>
    /// Expects values[0] and values[1] as ItemCollection&lt;object&gt; holding X and Y entries,
    /// values[2] as an optional int cap, and values[3] as the series name.
    /// </summary>
    public class ObjectToDataSeriesConverter
        : MultiBindingConverterMarkupExtension<ObjectToDataSeriesConverter>
    {
        #region Override Methods

        #region Public Methods

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            XyDataSeries<double, double> xyDataSeries = new XyDataSeries<double, double>();
            // Lets X values be appended in any order, since the bound X entries are not sorted
            // before plotting.
            xyDataSeries.AcceptsUnsortedData = true;

            // The as casts give null for any other collection type, which leads to the empty
            // series returned below.
            ItemCollection<object> xValues = values[0] as ItemCollection<object>;
            ItemCollection<object> yValues = values[1] as ItemCollection<object>;
            // values[2] is used as the count only when it is a boxed int; otherwise no limit applies.
            int arithmeticparametersCount = values[2] is int count ? count : 0;

            // values[3] is read only when at least five values are bound, so with exactly four the
            // series stays unnamed.
            if (values.Count() > 4)
            {
                string seriesName;
                if (values[3] is object groupId && !string.IsNullOrEmpty(groupId.ToString()))
                {
                    seriesName = groupId.ToString();
                }
                else
                {
                    seriesName = string.Empty;
                }

                xyDataSeries.SeriesName = string.IsNullOrEmpty(seriesName) ? string.Empty : seriesName;
            }

            // Missing, empty or unequal-length collections give an empty series rather than a
            // partial one, so points are always paired by index.
            if ((xValues == null) || (xValues.Count <= 0) || (yValues == null) || (yValues.Count <= 0)
                || (xValues.Count != yValues.Count))
            {
                return xyDataSeries;
            }

            // Example: with a cap of 3 and five entries, indices 0, 1 and 2 are appended and the
            // loop stops at 3; a cap of 0, or one larger than the list, plots every entry.
            for (int entryIndex = 0; entryIndex < xValues.Count; entryIndex++)
            {
                // Only the first arithmeticparametersCount entries are plotted when a count is given
                if ((arithmeticparametersCount > 0) && (entryIndex == arithmeticparametersCount))
                {
                    break;
                }

                // Both coordinates start at 0, so an unparsable entry is still appended at 0 and
                // the point count still matches the entry count.
                double xValue = 0d;
                double yValue = 0d;
                double parsedValue;
                IParameterViewModel paramViewModel;

                // double.TryParse is called without a format provider, so the thread's current
                // culture decides the decimal separator, not the culture argument.
                if (xValues[entryIndex] is IParameterViewModel)
                {
                    paramViewModel = xValues[entryIndex] as IParameterViewModel;
                    // The parameter's Value is cast to IAttributeViewModel and its Data text is
                    // parsed; null Data leaves the coordinate at 0.
                    if ((((IAttributeViewModel)paramViewModel.Value).Data != null)
                        && double.TryParse(((IAttributeViewModel)paramViewModel.Value).Data.ToString(), out parsedValue))
                    {
                        xValue = parsedValue;
                    }
                }
                else if (double.TryParse(xValues[entryIndex].ToString(), out parsedValue))
                {
                    xValue = parsedValue;
                }

                if (yValues[entryIndex] is IParameterViewModel)
                {
                    paramViewModel = yValues[entryIndex] as IParameterViewModel;
                    if ((((IAttributeViewModel)paramViewModel.Value).Data != null)
                        && double.TryParse(((IAttributeViewModel)paramViewModel.Value).Data.ToString(), out parsedValue))
                    {
                        yValue = parsedValue;
                    }
                }
                else if (double.TryParse(yValues[entryIndex].ToString(), out parsedValue))
                {
                    yValue = parsedValue;
                }

                xyDataSeries.Append(xValue, yValue);
            }

            return xyDataSeries;
        }

        public override object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture)
        {
            return null;
        }

        #endregion

        #endregion
    }


    /// <summary>
    /// Draws the bound value as a vertical line of points
    /// </summary>
    public class ObjectToDataSeriesConverterVertical
        : ConverterMarkupExtension<ObjectToDataSeriesConverterVertical>
    {
        #region Override Methods

        #region Public Methods

        /// <summary>
        /// Gives 100 points that share one X, the parsed value, with Y running from 0 to 99; a null
        /// value gives an empty series.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            XyDataSeries<double, double> xyDataSeries = new XyDataSeries<double, double>();
            xyDataSeries.AcceptsUnsortedData = true;

            object item = value;

            if (item != null)
            {
                double xValue = 0d;
                double parsedValue = 0d;

                if (item is IParameterViewModel)
                {
                    if ((((IAttributeViewModel)((IParameterViewModel)item).Value).Data != null)
                        && double.TryParse(((IAttributeViewModel)((IParameterViewModel)item).Value).Data.ToString(),
                            out parsedValue))
                    {
                        xValue = parsedValue;
                    }
                }
                else if (double.TryParse(item.ToString(), out parsedValue))
                {
                    xValue = parsedValue;
                }

                int i = 0;
                // Example: a value of 2.5 yields the points (2.5, 0), (2.5, 1) and so on up to
                // (2.5, 99).
                while (i < 100)
                {
                    xyDataSeries.Append(xValue, i);
                    i++;
                }
            }

            return xyDataSeries;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion

        #endregion ;
    }


    /// <summary>
    /// Draws the bound value as a horizontal line of points
    /// </summary>
    public class ObjectToDataSeriesConverterHorizontal
        : ConverterMarkupExtension<ObjectToDataSeriesConverterHorizontal>
    {
        #region Override Methods

        #region Public Methods

        /// <summary>
        /// Mirrors the vertical converter: Y is the parsed value and X runs from 0 to 99, so a
        /// value of 4 gives (0, 4) through (99, 4); a null value gives an empty series.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            XyDataSeries<double, double> xyDataSeries = new XyDataSeries<double, double>();
            xyDataSeries.AcceptsUnsortedData = true;

            object item = value;

            if (item != null)
            {
                double yValue = 0d;
                double parsedValue = 0d;

                if (item is IParameterViewModel)
                {
                    if ((((IAttributeViewModel)((IParameterViewModel)item).Value).Data != null)
                        && double.TryParse(((IAttributeViewModel)((IParameterViewModel)item).Value).Data.ToString(),
                            out parsedValue))
                    {
                        yValue = parsedValue;
                    }
                }
                else if (double.TryParse(item.ToString(), out parsedValue))
                {
                    yValue = parsedValue;
                }

                int i = 0;
                while (i < 100)
                {
                    xyDataSeries.Append(i, yValue);
                    i++;
                }
            }

            return xyDataSeries;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion

        #endregion
    }
}
