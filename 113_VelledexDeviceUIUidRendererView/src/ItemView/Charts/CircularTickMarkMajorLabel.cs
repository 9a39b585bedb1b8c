/*
 * Builds the values at which a circular gauge draws its major tick labels. Range and division
 * count come from the axis view model when one is the data context; otherwise they are 0 to 100 in
 * ten divisions. Linear axes get evenly spaced values, and logarithmic axes get steps by factors
 * of ten. Every value goes through the shared helper's FormatValue, and an exception is logged and
 * returns the values collected so far.
 */
using System;
using System.Windows.Media;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Gauge;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Converters.Helpers;
using Velledex.CCS.Common.Logging.Interfaces;
using System.Diagnostics;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts
{
    public class CircularTickMarkMajorLabel : CircularTickLabelMajor
    {
        private MeterChartTickMarkHelper tickMarkHelper = new MeterChartTickMarkHelper();

        protected override DoubleCollection GetValues()
        {
            DoubleCollection values = new DoubleCollection();
            double divisions = 10;
            double min = 0;
            double max = 100;
            bool islogchecked = false;
            try
            {
                if (DataContext is IAxisViewModel)
                {
                    min = Minimum;
                    max = Maximum;
                    var vm = (IAxisViewModel)DataContext;
                    // A TickMarks of zero falls back to ten divisions.
                    divisions = vm.TickMarks == 0 ? 10 : vm.TickMarks;
                    islogchecked = IsLogarithmic;
                }

                // Seven or fewer divisions set the label font to 11; otherwise the font size is
                // left untouched.
                if (divisions <= 7)
                {
                    FontSize = (Unit)11d;
                }

                // An all-zero range is widened to 0 to 100 so the labels still have a span.
                if (min == 0 && max == 0)
                {
                    max = 100;
                }

                // Log axes take this branch whatever the range, while a linear axis whose maximum
                // does not exceed its minimum gets an empty collection.
                if (islogchecked)
                {
                    double baseValue = 10;
                    // A log axis cannot start at zero or below, so a non-positive minimum starts the labels at 1.
                    double start = min <= 0 ? 1 : min;
                    start = tickMarkHelper.FormatValue(start);
                    values.Add(start);
                    max = tickMarkHelper.FormatValue(max);
                    double finalvalue = start;
                    // Each pass multiplies by ten, so the loop ends on the first value above the
                    // formatted maximum.
                    while (finalvalue <= max)
                    {
                        finalvalue = tickMarkHelper.FormatValue(finalvalue);
                        values.Add(finalvalue);
                        finalvalue *= baseValue;
                    }
                }
                else if (max > min)
                {
                    min = tickMarkHelper.FormatValue(min);
                    max = tickMarkHelper.FormatValue(max);
                    // Example: min 0, max 50 and five divisions give a step of 10 and the values
                    // 0, 10, 20, 30, 40, 50, which is one more value than there are divisions.
                    double deltaValue = (max - min) / divisions;
                    values.Add(tickMarkHelper.FormatValue(min));
                    int minindex = 1;
                    while (minindex <= divisions)
                    {
                        double finalvalue1 = min + deltaValue * minindex;
                        values.Add(tickMarkHelper.FormatValue(finalvalue1));
                        minindex++;
                    }
                }
            }
            catch (Exception exception)
            {
                #region Logging

                UidRendererServiceLocator.Instance.Logger.Log(
                    new RendererLogEntry.ChartLogEntry(
                        string.Format("CircularTIckMarkLabel - Getvalues error {0}", exception),
                        TraceEventType.Error));

                #endregion
            }

            return values;
        }
    }
}
