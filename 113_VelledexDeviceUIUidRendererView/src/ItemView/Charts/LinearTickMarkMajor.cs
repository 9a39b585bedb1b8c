/*
 * This major tick mark computes its own tick values instead of using the base gauge's. It starts
 * from defaults of 10 ticks over 0 to 100 on a linear scale. When the data context is an axis view
 * model, it takes the minimum, maximum and logarithmic flag from the base class and the tick count
 * from the view model. A logarithmic scale gives ten-fold steps from the start value. A linear
 * range gives tickCount + 1 evenly spaced values. Every value passes through the helper's
 * FormatValue.
 */
using ActiproSoftware.Windows.Controls.Gauge;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Converters.Helpers;
using System;
using System.Windows.Media;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts
{
    public class LinearTickMarkMajor : ActiproSoftware.Windows.Controls.Gauge.LinearTickMarkMajor
    {
        private MeterChartTickMarkHelper meterChartTickMarkHelper = new MeterChartTickMarkHelper();

        protected override DoubleCollection GetValues()
        {
            var values = new DoubleCollection();
            double tickCount = 10;
            double minValue = 0;
            double maxValue = 100;
            var isLog = false;

            try
            {
                if (DataContext is IAxisViewModel axisViewModel)
                {
                    minValue = base.Minimum;
                    maxValue = base.Maximum;
                    var axisCehckParam = (IAxisViewModel)DataContext;
                    // A tick count of 0 falls back to 10 divisions.
                    tickCount = axisCehckParam.TickMarks == 0 ? 10 : axisCehckParam.TickMarks;
                    isLog = base.IsLogarithmic;

                    // A range of 0 to 0 is widened to 0 to 100 so that ticks still appear.
                    if (minValue == 0 && maxValue == 0)
                    {
                        maxValue = 100;
                    }

                    if (isLog)
                    {
                        double multiplier = 10;
                        // A logarithmic scale cannot start at zero or below, so it starts at 1; from 1 to
                        // 1000 the ticks are 1, 1, 10, 100, 1000, with the start added twice.
                        double startValue = minValue <= 0 ? 1 : minValue;
                        startValue = meterChartTickMarkHelper.FormatValue(startValue);
                        values.Add(startValue);
                        maxValue = meterChartTickMarkHelper.FormatValue(maxValue);

                        var currentTickValue = startValue;
                        // The loop stops at the last ten-fold multiple of the start that does not
                        // exceed the maximum. The maximum becomes a tick only when it is such a
                        // multiple.
                        while (currentTickValue <= maxValue)
                        {
                            values.Add(meterChartTickMarkHelper.FormatValue(currentTickValue));
                            currentTickValue *= multiplier;
                        }
                    }
                    else if (maxValue > minValue)
                    {
                        minValue = meterChartTickMarkHelper.FormatValue(minValue);
                        maxValue = meterChartTickMarkHelper.FormatValue(maxValue);

                        // For example, 0 to 100 with 10 ticks gives a step of 10 and the ticks 0,
                        // 10, and so on up to 100.
                        double step = (maxValue - minValue) / tickCount;
                        values.Add(meterChartTickMarkHelper.FormatValue(minValue));
                        int iterator = 1;
                        while (iterator <= tickCount)
                        {
                            // Each tick is computed from the minimum rather than by adding steps,
                            // so rounding errors do not pile up.
                            var currentTickValue = minValue + (step * iterator);
                            values.Add(meterChartTickMarkHelper.FormatValue(currentTickValue));
                            iterator++;
                        }
                    }
                }
               
            }
            catch (Exception)
            {
            }

            // An exception is swallowed, so the result is whatever was collected so far. When the
            // data context is not an axis view model, the collection is empty.
            return values;
        }
    }
}
