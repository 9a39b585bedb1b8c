/*
 * Supplies the positions of minor tick marks on a circular gauge, five per major division. Range
 * and major division count come from the axis view model when it is the data context; otherwise
 * they are 0 to 100 in ten divisions. Only linear axes get marks, so a logarithmic axis, or a
 * range whose maximum does not exceed its minimum, yields an empty collection. Exceptions are
 * logged, and the values collected so far are returned.
 */
using System;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Gauge;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using System.Diagnostics;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts
{
    public class CircularTickMarkMinor : ActiproSoftware.Windows.Controls.Gauge.CircularTickMarkMinor
    {
        protected override DoubleCollection GetValues()
        {
            DoubleCollection values = new DoubleCollection();
            double baseValue = 10;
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
                    // Here baseValue is the major division count, with zero falling back to ten.
                    baseValue = vm.TickMarks == 0 ? 10 : vm.TickMarks;
                    islogchecked = IsLogarithmic;
                }

                if (min == 0 && max == 0)
                {
                    max = 100;
                }

                if (!islogchecked && max > min)
                {
                    // Example: min 0, max 100 and ten divisions give a step of 2 and, with the
                    // starting minimum, 51 marks from 0 to 100.
                    double deltaValue = ((max - min) / baseValue) / 5;

                    values.Add(min);

                    int index = 1;
                    double currentValue = 0;

                    while (index <= (baseValue * 5))
                    {
                        currentValue = min + deltaValue * index;
                        values.Add(currentValue);
                        index++;
                    }
                }
            }
            catch (Exception exception)
            {
                #region Logging
                UidRendererServiceLocator.Instance.Logger.Log(
                    new RendererLogEntry.ChartLogEntry(
                        string.Format("CircularTIckMarkMinor - Getvalues error {0}", exception),
                        TraceEventType.Error));
                #endregion
            }

            return values;
        }

        private double FormatValue(double value)
        {
            var differnce = value - Math.Truncate(value);

            if (differnce.ToString().Length > 0)
            {
                return Convert.ToDouble(value.ToString("N3"));
            }

            return value;
        }
    }
}
