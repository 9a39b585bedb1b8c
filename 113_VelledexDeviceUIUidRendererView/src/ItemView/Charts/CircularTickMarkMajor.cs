/*
 * A custom major tick mark for Actipro circular gauges that works out its own tick positions.
 * GetValues takes the range from the base Minimum and Maximum and the division count from an
 * IAxisViewModel DataContext. Without one, it falls back to a range of 0 to 100 with 10 divisions.
 * Linear scales get evenly spaced ticks from minimum to maximum, and logarithmic scales get steps
 * that multiply by ten from the minimum. Each value passes through
 * MeterChartTickMarkHelper.FormatValue. An exception is logged, and the ticks gathered so far are
 * returned.
 */
using ActiproSoftware.Windows.Controls.Gauge;
using Velledex.CCS;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.View.Converters.Helpers;
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts
{
    public class CircularTickMarkMajor : ActiproSoftware.Windows.Controls.Gauge.CircularTickMarkMajor
    {
        protected override DoubleCollection GetValues()
        {
            IAxisViewModel _axisViewModel = null;
            double _increment;
            int _outerLoop = 1;
            double _graduatedValue, _graduationFor = Double.MinValue;
            DoubleCollection values = new DoubleCollection();
            try
            {
                double _graduationsPerInterval = 10;
                double _minimumValue = 0.0d;
                double _maximumValue = 100.0d;
                bool _isLogaritmic = false;

                // Without an axis view model, the defaults stay in place, including the
                // non-logarithmic setting, and the gauge's own Minimum, Maximum and IsLogarithmic
                // are not read.
                if (this.DataContext is IAxisViewModel)
                {
                    _axisViewModel = (IAxisViewModel)this.DataContext;
                    _minimumValue = base.Minimum;
                    _maximumValue = base.Maximum;

                    // A TickMarks value of 0 is treated as unset and replaced by 10 intervals.
                    _graduationsPerInterval = _axisViewModel.TickMarks != 0 ? _axisViewModel.TickMarks : 10;
                    _isLogaritmic = this.IsLogarithmic;
                }

                // A range of 0 to 0 becomes 0 to 100, so an unconfigured scale still shows ticks.
                if (_minimumValue == 0.0d && _maximumValue == 0.0d)
                    _maximumValue = 100.0d;

                if (!_isLogaritmic)
                {
                    // An empty or inverted range yields no ticks at all.
                    if (_maximumValue <= _minimumValue)
                        return values;

                    _minimumValue = this.TickMarkHelper.FormatValue(_minimumValue);
                    _maximumValue = this.TickMarkHelper.FormatValue(_maximumValue);

                    // For example, with min 0, max 50 and 10 intervals, the increment is 5. After
                    // the minimum is added, the loop runs for 1 through 10 and adds 5, 10, up to
                    // 50, giving eleven ticks.
                    _increment = (_maximumValue - _minimumValue) / _graduationsPerInterval;

                    values.Add(this.TickMarkHelper.FormatValue(_minimumValue));

                    while (_outerLoop <= _graduationsPerInterval)
                    {
                        _graduatedValue = (_minimumValue + (_increment * _outerLoop));

                        values.Add(this.TickMarkHelper.FormatValue(_graduatedValue));

                        _outerLoop++;
                    }
                }
                else
                {
                    double multiplyBy = 10.0;

                    // Zero and negative values have no logarithm, so the scale starts at 1.
                    if (_minimumValue <= 0)
                        _minimumValue = 1;
                    _minimumValue = this.TickMarkHelper.FormatValue(_minimumValue);

                    double startingValue = _minimumValue;

                    values.Add(startingValue);
                    _maximumValue = TickMarkHelper.FormatValue(_maximumValue);
                    _graduationFor = startingValue;

                    // Each pass multiplies by 10. With min 1 and max 1000, it steps through 1, 10,
                    // 100 and 1000, and reaching 10000 ends the loop. If the maximum is below the
                    // minimum, only the starting value is kept.
                    while (_graduationFor <= _maximumValue)
                    {
                        _graduationFor = TickMarkHelper.FormatValue(_graduationFor);
                        values.Add(_graduationFor);
                        _graduationFor *= multiplyBy;
                    }


                }

                return values;
            }

            catch (System.Exception e)
            {
                // The error is logged and not rethrown, and control falls through to return
                // whatever ticks were added before the failure.
                UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(
                            string.Format("CircularTIckMarkMajor - Getvalues error {0}", e),
                            System.Diagnostics.TraceEventType.Error));
            }

            return values;

        }



        /// <summary>
        /// The formatter applied to the minimum, the maximum and every tick value. The field
        /// initializer creates it with the object, so it exists before GetValues is first called.
        /// </summary>
        private MeterChartTickMarkHelper TickMarkHelper = new MeterChartTickMarkHelper();

    }
}
