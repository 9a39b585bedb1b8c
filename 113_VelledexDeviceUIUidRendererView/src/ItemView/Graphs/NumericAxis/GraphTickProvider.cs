/*
 * Places major and minor ticks on a SciChart numeric axis at even spacing across its visible
 * range. The end points are always included, and the number of ticks depends on the graph's size
 * setting. The constructor stores the height, the width and whether the axis is vertical. Each
 * tick request then picks a count, using height for a Y axis and width for an X axis. Each request
 * overwrites the stored count fields before spreading that many values from range.Min to
 * range.Max.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs.NumericAxis
{
    public class GraphTickProvider : NumericTickProvider
    {
        /// <summary>
        /// isYAxis decides which of the two size settings drives the tick counts; the other setting
        /// is stored but not read.
        /// </summary>
        public GraphTickProvider(HeightAndWidthEnum height, HeightAndWidthEnum width, bool isYAxis)
        {
            this.height = height;
            this.width = width;
            isYGraph = isYAxis;
        }

        public override IList<double> GetMajorTicks(IAxisParams axis)
        {
            // If the size value matches no case, majorTickInc keeps whatever it held before: 5 on
            // the first call, or the count from the last call.
            if (isYGraph)
            {
                switch (height)
                {
                    case HeightAndWidthEnum.Percentage25:
                    case HeightAndWidthEnum.Percentage33:
                        majorTickInc = 2;
                        break;
                    case HeightAndWidthEnum.Percentage50:
                        majorTickInc = 4;
                        break;
                    case HeightAndWidthEnum.Percentage66:
                        majorTickInc = 5;
                        break;
                    case HeightAndWidthEnum.Percentage75:
                        majorTickInc = 5;
                        break;
                    case HeightAndWidthEnum.Percentage100:
                        majorTickInc = 5;
                        break;
                    case HeightAndWidthEnum.Percentage150:
                        majorTickInc = 5;
                        break;
                    case HeightAndWidthEnum.Percentage200:
                        majorTickInc = 5;
                        break;
                }
            }
            else
            {
                switch (width)
                {
                    case HeightAndWidthEnum.Percentage25:
                    case HeightAndWidthEnum.Percentage33:
                        majorTickInc = 4;
                        break;
                    case HeightAndWidthEnum.Percentage50:
                        majorTickInc = 4;
                        break;
                    case HeightAndWidthEnum.Percentage66:
                        majorTickInc = 5;
                        break;
                    case HeightAndWidthEnum.Percentage75:
                        majorTickInc = 7;
                        break;
                    case HeightAndWidthEnum.Percentage100:
                        majorTickInc = 7;
                        break;
                    case HeightAndWidthEnum.Percentage150:
                        majorTickInc = 7;
                        break;
                    case HeightAndWidthEnum.Percentage200:
                        majorTickInc = 10;
                        break;
                }
            }

            // The axis must report its visible range as a DoubleRange, or this cast throws an
            // InvalidCastException.
            var range = (DoubleRange)axis.VisibleRange;
            var ticks = new double[majorTickInc];

            // The count is split into count minus one gaps so that the first tick sits on
            // range.Min and the last on range.Max. With a single tick the divisor would be 0 and
            // the step infinite, and infinity times 0 is NaN, so the guard keeps that lone tick at
            // range.Min.
            var majorTickIncrement = 1;
            if (majorTickInc > 1)
            {
                majorTickIncrement = majorTickInc - 1;
            }

            // Example: an X axis at Percentage100 gives 7 major ticks; over a range of 0 to 100
            // the step is 100 / 6 ≈ 16.67, giving ticks at 0, 16.67, 33.33 and so on up to 100.
            var tickStep = range.Diff / majorTickIncrement;

            var minTicks = range.Min;
            for (var i = 0; i < majorTickInc; i++)
            {
                ticks[i] = minTicks + tickStep * i;
            }

            return ticks;
        }

        public override IList<double> GetMinorTicks(IAxisParams axis)
        {
            // Sizes mapped to 0 yield an empty list, so those graphs draw no minor ticks.
            if (isYGraph)
            {
                switch (height)
                {
                    case HeightAndWidthEnum.Percentage25:
                    case HeightAndWidthEnum.Percentage33:
                        minorTickInc = 0;
                        break;
                    case HeightAndWidthEnum.Percentage50:
                        minorTickInc = 0;
                        break;
                    case HeightAndWidthEnum.Percentage66:
                        minorTickInc = 0;
                        break;
                    case HeightAndWidthEnum.Percentage75:
                        minorTickInc = 9;
                        break;
                    case HeightAndWidthEnum.Percentage100:
                        minorTickInc = 9;
                        break;
                    case HeightAndWidthEnum.Percentage150:
                        minorTickInc = 9;
                        break;
                    case HeightAndWidthEnum.Percentage200:
                        minorTickInc = 13;
                        break;
                }
            }
            else
            {
                switch (width)
                {
                    case HeightAndWidthEnum.Percentage25:
                    case HeightAndWidthEnum.Percentage33:
                        minorTickInc = 0;
                        break;
                    case HeightAndWidthEnum.Percentage50:
                        minorTickInc = 0;
                        break;
                    case HeightAndWidthEnum.Percentage66:
                        minorTickInc = 9;
                        break;
                    case HeightAndWidthEnum.Percentage75:
                        minorTickInc = 13;
                        break;
                    case HeightAndWidthEnum.Percentage100:
                        minorTickInc = 19;
                        break;
                    case HeightAndWidthEnum.Percentage150:
                        minorTickInc = 25;
                        break;
                    case HeightAndWidthEnum.Percentage200:
                        minorTickInc = 37;
                        break;
                }
            }

            var range = (DoubleRange)axis.VisibleRange;
            var ticks = new double[minorTickInc];

            var minorTickIncrement = 1;
            if (minorTickInc > 1)
            {
                minorTickIncrement = minorTickInc - 1;
            }

            // Example: an X axis at Percentage100 gives 19 minor ticks; over 0 to 100 the step is
            // 100 / 18 ≈ 5.56. Since 18 gaps divide evenly into the 6 major gaps, every third
            // minor tick lands on a major tick.
            var tickStep = range.Diff / minorTickIncrement;

            var minTicks = range.Min;
            for (var i = 0; i < minorTickInc; i++)
            {
                ticks[i] = minTicks + tickStep * i;
            }

            return ticks;
        }

        /// <summary>
        /// Starts at 5 and is overwritten on each GetMajorTicks call whose size has a case, so it
        /// holds the last computed count.
        /// </summary>
        private int majorTickInc = 5;

        /// <summary>
        /// Starts at 0, so an unmatched size on the first GetMinorTicks call produces no minor
        /// ticks.
        /// </summary>
        private int minorTickInc;

        private HeightAndWidthEnum height;

        private HeightAndWidthEnum width;

        /// <summary>
        /// Set once from the constructor's isYAxis and read by both tick methods.
        /// </summary>
        private bool isYGraph;
    }
}
