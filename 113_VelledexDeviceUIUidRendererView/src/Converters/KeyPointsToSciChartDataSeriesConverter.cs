namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;

    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
    using Velledex.DeviceUI.UidRenderer.Common.ViewModels;

    using SciChart.Charting.Model.DataSeries;

    /// <summary>
    /// Converts a collection of <see cref="IDataPoint"/> into a SciChart XyDataSeries (containing doubles for X and Y to allow for seamless plotting
    /// </summary>
    public class KeyPointsToSciChartDataSeriesConverter : NonSingletonConverterMarkupExtension<KeyPointsToSciChartDataSeriesConverter>
    {
        /// <summary>
        /// This Methos is used to override Convert the KeyPointsValues Into SciChart DataSeries
        /// </summary>
        /// <param name="value">Source Value</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameters</param>
        /// <param name="culture">Current Culture</param>
        /// <returns>scichart DataSeries</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A new series is built on every call. An empty series, not null, is returned when the
            // value is not an ICollection of IDataPoint.
            var dataSeries = new XyDataSeries<double, double>();
            dataSeries.SeriesName = string.Empty;
            var keyPointsCollection = value as ICollection<IDataPoint>;

            if (keyPointsCollection != null)
            {
                // Points are appended in collection order, and nothing here sorts them by X.
                foreach (var keyPoint in keyPointsCollection)
                {
                    // Each point is guarded on its own, so one bad point is logged and skipped
                    // while the rest still plot.
                    try
                    {
                        var xVal = this.EvaluateDouble(keyPoint.XValue);
                        var yVal = this.EvaluateDouble(keyPoint.YValue);
                        dataSeries.Append(xVal, yVal);
                    }
                    catch (Exception exception)
                    {
                        UidRendererServiceLocator.Instance.Logger.Log(new GraphLogEntry(string.Format("Error adding keypoints: {0}", exception), TraceEventType.Error));
                    }
                }
            }

            return dataSeries;
        }

        /// <summary>
        /// This method is used to evaluate the value and returns converted value
        /// </summary>
        /// <param name="value">Convert Value</param>
        /// <returns>return converted double value</returns>
        private double EvaluateDouble(object value)
        {
            // Starts at 0. A null parameter value or text that fails to parse plots as 0 instead
            // of being skipped.
            var evaluatedDatapoint = new double();
            if (value is IParameterDataPoint)
            {
                if (((IParameterDataPoint)value).Value.Data != null)
                {
                    // TryParse without a culture uses the current culture, so decimal separators
                    // follow the UI culture.
                    double.TryParse(((IParameterDataPoint)value).Value.Data.ToString(), out evaluatedDatapoint);
                }
            }
            else
            {
                // A null X or Y value throws here. The exception is caught per point in Convert.
                double.TryParse(value.ToString(), out evaluatedDatapoint);
            }

            return evaluatedDatapoint;
        }

        /// <summary>
        /// This Method is used for ConvertBack Implementation
        /// </summary>
        /// <param name="value">Source Value</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameters</param>
        /// <param name="culture">Current Culture</param>
        /// <returns>scichart DataSeries</returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotSupportedException();
        }
    }
}
