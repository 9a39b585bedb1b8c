/*
 * Generates SciChart axis tick positions over the visible range. Major ticks split the range into
 * MajorDeltaCount equal steps, and minor ticks use five times as many steps. Both lists come from
 * one shared iterator. In linear mode it steps forward from the minimum by a fixed delta. In
 * logarithmic mode it ignores that delta and multiplies by ten.
 */
using System.Collections.Generic;

using Velledex.CCS.Common.Data;

using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    public class CustomTickProvider : TickProvider<double>
    {
        /// <summary>
        /// Minor steps per major step; GetMinorTicks multiplies MajorDeltaCount by this.
        /// </summary>
        private const int octaveScale = 5;
        private const int decadeScale = 10;

        #region Constructor
        public CustomTickProvider(double majorDeltaCount)
        {
            MajorDeltaCount = majorDeltaCount;
            Scaling = ScalingEnum.Linear;
        }

        public CustomTickProvider(double majorDeltaCount, ScalingEnum scaling)
        {
            Scaling = scaling;
            MajorDeltaCount = majorDeltaCount;
        }

        /// <summary>
        /// Scaling is not set here, so it keeps the default value of ScalingEnum.
        /// </summary>
        public CustomTickProvider()
        {
            MajorDeltaCount = 10;
        }
        #endregion

        #region Properties  
        /// <summary>
        /// Specifies the number of ticks the Axis should generate in the visible Range
        /// </summary>
        private double MajorDeltaCount { get; set; }

        /// <summary>
        /// Specifies the type of the scaling mode.
        /// </summary>
        private ScalingEnum Scaling { get; set; }
        #endregion

        #region Public Methods
        public override IList<double> GetMinorTicks(IAxisParams axis)
        {
            // For example, a MajorDeltaCount of 10 gives 50 minor steps, so a range of 0 to 100
            // gives a minor delta of 2.
            var numberOfMinorTicks = MajorDeltaCount * octaveScale;
            var minorDelta = (double)axis.VisibleRange.Diff / numberOfMinorTicks;

            // The axis's visible range must be a DoubleRange for this cast to succeed.
            return GetTickValuesIterator((DoubleRange)axis.VisibleRange, minorDelta);
        }

        private double[] GetTickValuesIterator(DoubleRange doubleRange, double a_minorDelta)
        {
            var dataValues = new List<double>();

            var i = 0;
            var dataValue = doubleRange.Min;
            switch (Scaling)
            {
                case ScalingEnum.Linear:
                    // The test checks the value added last, so the loop adds Min first (i is 0)
                    // and stops only after adding the first value above Max. For example, Min 0,
                    // Max 10 and delta 2.5 give 0, 2.5, 5, 7.5, 10 and 12.5.
                    while (dataValue <= doubleRange.Max)
                    {
                        dataValue = doubleRange.Min + i * a_minorDelta;
                        dataValues.Add(dataValue);
                        i++;
                    }
                    break;
                case ScalingEnum.Logarithmic:
                    double deltaCount = 1;
                    double deltaScale = 10;
                    var minTickvalue = doubleRange.Min;
                    // A zero or negative minimum would never grow when multiplied, so the sequence starts at 1
                    // instead.
                    var tickValue = minTickvalue <= 0 ? deltaCount : doubleRange.Min;
                    dataValues.Add(tickValue);

                    while (tickValue <= doubleRange.Max)
                    {
                        dataValues.Add(tickValue);
                        // Each step multiplies by ten, so from 1 up to a Max of 1000 the values
                        // reach 10, 100 and 1000. The delta argument is not used in this branch,
                        // so major and minor ticks come out the same.
                        tickValue = tickValue * deltaScale;
                    }
                    break;
            }

            return dataValues.ToArray();
        }

        /// <summary>
        /// Return a list of major ticks - values to draw major gridlines at
        /// </summary>
        /// <param name="axis">The <see cref="IAxis" /> to perform calculation</param>
        /// <returns></returns>
        public override IList<double> GetMajorTicks(IAxisParams axis)
        {
            // For example, a range of 0 to 100 with MajorDeltaCount 10 gives a major delta of 10.
            var majorDelta = (double)axis.VisibleRange.Diff / MajorDeltaCount;

            return GetTickValuesIterator((DoubleRange)axis.VisibleRange, majorDelta);
        }
        #endregion
    }
}
